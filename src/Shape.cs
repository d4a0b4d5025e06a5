/*
 * Represents a draggable piece in the shape-matching game and turns each stage of a drag into
 * events set in the inspector: drag start, a drop on a matching slot, a drop on a wrong slot, a
 * release away from any slot, and the return to the start position. Awake stores the Transform in
 * a property that hides the inherited one, so reading it before Awake returns null.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class Shape : MonoBehaviour, IMB_Awake {
    public Transform transform { get; private set; }
    public void Awake() {
      transform = base.transform;
    }

    public void onShapeDragStarted() => _onShapeDragStarted.invoke();
    public void onShapeMatchedIntoSlot() => _onShapeMatchedIntoSlot.invoke();
    public void onShapeMismatchedIntoSlot() => _onShapeMismatchedIntoSlot.invoke();
    public void onShapeDragEndedNotOnASlot() => _onShapeDragEndedNotOnASlot.invoke();
    public void onShapeReturnedToStartPosition() => _onShapeReturnedToStartPosition.invoke();


    [NotNull] [SerializeField] [CreateDerived] CodeEvent[] _onShapeDragStarted = CodeEvent.empty;
    [NotNull] [SerializeField] [CreateDerived] CodeEvent[] _onShapeMatchedIntoSlot = CodeEvent.empty;
    [NotNull] [SerializeField] [CreateDerived] CodeEvent[] _onShapeMismatchedIntoSlot = CodeEvent.empty;
    [NotNull] [SerializeField] [CreateDerived] CodeEvent[] _onShapeDragEndedNotOnASlot = CodeEvent.empty;
    [NotNull] [SerializeField] [CreateDerived] CodeEvent[] _onShapeReturnedToStartPosition = CodeEvent.empty;
  }
}
