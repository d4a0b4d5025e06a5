/*
 * Lets a puzzle piece be dragged with the left mouse button and dropped into its slot. The
 * MonoBehaviour only forwards the event system's drag callbacks to private events. Init subscribes
 * to those events, sets up the mesh and click receiver, and owns the piece's drag state until
 * Dispose unsubscribes. While the piece is dragged it is raised to sorting order 2 with its glow
 * hidden. Dropping it inside the slot area reports a slot and sets its order to 1; otherwise its
 * earlier order and glow are restored.
 */
using System;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace Assets.modules.puzzle {
  public class DraggablePuzzlePart : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IDragHandler {
    [NotNull, FormerlySerializedAs("glowCanvas"), SerializeField]
    Canvas _glowCanvas;
    public Canvas glowCanvas => _glowCanvas;

    [NotNull, SerializeField]
    Renderer _renderer;
    public Renderer renderer => _renderer;

    event Action<PointerEventData> onBeginDrag;
    event Action<PointerEventData> onEndDrag;
    event Action<PointerEventData> onDrag;

    public void OnBeginDrag(PointerEventData eventData) => onBeginDrag?.Invoke(eventData);
    public void OnEndDrag(PointerEventData eventData) => onEndDrag?.Invoke(eventData);
    public void OnDrag(PointerEventData eventData) => onDrag?.Invoke(eventData);

    public class Init : IDisposable {
      public readonly DraggablePuzzlePart backing;
      public readonly Point2D coordinate;
      public readonly InvisibleUIClickEventsReceiver invisibleUiClickEventsReceiver;

      readonly RectTransform rectTransform;
      readonly RectTransform puzzleZone;
      readonly Rect slotArea;

      readonly Action onDragStarted;
      public Canvas glow => backing._glowCanvas;
      readonly Action onDragEndedWithoutAMatch;
      Action onSlotted;

      /// <summary>
      /// Holds the sorting order from before the current drag so that a miss can restore it; it is
      /// cleared after a miss.
      /// </summary>
      Option<int> startSortingOrder = Option<int>.None;

      public Init(
        DraggablePuzzlePart backing, Point2D partCoordinate, Mesh mesh, Vector2 slotPosition,
        RectTransform puzzleZone, float size, Action onSlotted, Action onDragStarted, 
        Action onDragEndedWithoutAMatch
      ) {
        this.backing = backing;
        coordinate = partCoordinate;
        this.puzzleZone = puzzleZone;
        this.onSlotted = onSlotted;
        this.onDragStarted = onDragStarted;
        this.onDragEndedWithoutAMatch = onDragEndedWithoutAMatch;

        backing.gameObject.EnsureComponent<MeshFilter>().mesh = mesh;
        invisibleUiClickEventsReceiver = backing.gameObject.EnsureComponent<InvisibleUIClickEventsReceiver>();
        rectTransform = (RectTransform) backing.transform;

        // A square with sides of length size centered on slotPosition, in puzzleZone's local
        // space. For example, slotPosition (100, 50) and size 20 give x 90–110 and y 40–60.
        slotArea = new Rect(slotPosition - Vector2.one * (size / 2), Vector2.one * size);

        backing.onBeginDrag += onBeginDrag;
        backing.onEndDrag += onEndDrag;
        backing.onDrag += onDrag;
      }

      public void setSortingOrder(int sortingOrder) {
        backing._renderer.sortingOrder = sortingOrder;
        // The glow canvas sits one order below the renderer, so it draws behind the piece.
        backing._glowCanvas.sortingOrder = sortingOrder - 1;
      }
      
      void onBeginDrag(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
          onDragStarted();
          startSortingOrder = backing._renderer.sortingOrder.some();
          backing._renderer.sortingOrder = 2;
          backing._glowCanvas.enabled = false;
        }
      }

      void onEndDrag(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
          // The piece's transform position is converted into puzzleZone's local space so it can be
          // compared with slotArea.
          if (slotArea.Contains(puzzleZone.InverseTransformPoint(rectTransform.position))) {
            onSlotted();
            invisibleUiClickEventsReceiver.enabled = false;
            backing._renderer.sortingOrder = 1;
          }
          else {
            onDragEndedWithoutAMatch();
            foreach (var x in startSortingOrder)
              backing._renderer.sortingOrder = x;
            startSortingOrder = Option<int>.None;
            backing._glowCanvas.enabled = true;
          }
        }
      }

      void onDrag(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
          var screenToRectPoint = eventData.screenPointToLocalPointInRectangle(rectTransform.parent as RectTransform);
          // Places the piece so the pointer sits half the piece's width to the right of its local
          // position, while y follows the pointer directly.
          rectTransform.localPosition = new Vector2(
            screenToRectPoint.x - rectTransform.sizeDelta.x / 2,
            screenToRectPoint.y
          );
        }
      }

      public void Dispose() {
        backing.onBeginDrag -= onBeginDrag;
        backing.onEndDrag -= onEndDrag;
        backing.onDrag -= onDrag;
        // Dispose also drops the slot callback. Calling it more than once does no harm, because
        // removing a handler that isn't subscribed does nothing.
        onSlotted = null;
      }
    }
  }
}
