/*
 * Exposes the serialized transform of a creature's body for other code to read.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public class Creature : MonoBehaviour {
    [SerializeField, NotNull] Transform _bodyTransform;
    public Transform bodyTransform => _bodyTransform;
  }
}
