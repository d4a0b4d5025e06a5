/*
 * Exposes six rider Transforms through read-only properties: head, body, upper and lower arm, and
 * upper and lower leg. They are assigned in the Inspector and marked NotNull.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class MotoCharacterBinding : MonoBehaviour {
    [SerializeField, NotNull] Transform _head;
    [SerializeField, NotNull] Transform _upperLeg;
    [SerializeField, NotNull] Transform _lowerLeg;
    [SerializeField, NotNull] Transform _upperArm;
    [SerializeField, NotNull] Transform _lowerArm;
    [SerializeField, NotNull] Transform _body;

    public Transform head => _head;
    public Transform upperLeg => _upperLeg;
    public Transform lowerLeg => _lowerLeg;
    public Transform upperArm => _upperArm;
    public Transform lowerArm => _lowerArm;
    public Transform body => _body;
  }
}
