/*
 * Provides the drop targets for a shape-matching game and pairs each one with its shape. Hole
 * stores its Transform during Awake in a property that hides the inherited one, and forwards match
 * and mismatch calls to event lists set in the inspector. HoleAndShape.isNear reads the hole's
 * stored transform, so the hole must have run Awake first.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class Hole : MonoBehaviour, IMB_Awake{
    public Transform transform { get; private set; }
    public void Awake() {
      transform = base.transform;
    }

    public void onShapeMatchedIntoSlot() => _onShapeMatchedIntoSlot.invoke();
    public void onShapeMismatchedIntoSlot() => _onShapeMismatchedIntoSlot.invoke();
    
    [NotNull] [SerializeField] [CreateDerived] CodeEvent[] _onShapeMatchedIntoSlot = CodeEvent.empty;
    [NotNull] [SerializeField] [CreateDerived] CodeEvent[] _onShapeMismatchedIntoSlot = CodeEvent.empty;
  }
  
  [System.Serializable]
  public sealed class HoleAndShape {
    [SerializeField] Shape _shape;
    [SerializeField] Hole _hole;

    public HoleAndShape() { }

    public HoleAndShape(Shape shape, Hole hole) {
      _shape = shape;
      _hole = hole;
    }
    
    public Shape shape => _shape;
    public Hole hole => _hole;

    /// <summary>
    /// The distance must be strictly less than the tolerance: with a tolerance of 0.5, a distance
    /// of exactly 0.5 does not count as near.
    /// </summary>
    public bool isNear(Vector3 currentPosition, float tolerance) {
      float distance = Mathf.Abs((currentPosition - hole.transform.position).magnitude);
      return distance < tolerance;
    }
  }
}
