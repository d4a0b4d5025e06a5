/*
 * Lays out inventory slots in a horizontal row and slides them each frame toward positions centred
 * on the current page. setPage changes the page index and the reactive current element together.
 * Update only animates toward the layout, while editElements can snap slots into place at once.
 */
using System.Collections.Generic;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Components.Swiping;
using com.tinylabproductions.TLPLib.Components.ui;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using UnityEngine;

namespace Code.Blocks {
  public class BlockInventoryCarousel : MonoBehaviour, IMB_Update {
    [SerializeField] float _spacing = 100, _slideSpeed = 10;

    readonly List<BlockInventorySlot> elements = new List<BlockInventorySlot>();
    readonly IRxRef<Option<BlockInventorySlot>> _currentElement = RxRef.a(Option<BlockInventorySlot>.None);
    int page;

    public IRxVal<Option<BlockInventorySlot>> currentElement => _currentElement;
    public bool freezeCarouselMovement { get; set; }
    public int elementsCount => elements.Count;
    public int indexOf(BlockInventorySlot element) => elements.IndexOf(element);

    public void editElements(System.Action<List<BlockInventorySlot>> edit, bool invalidate) {
      edit(elements);
      setPage(page);
      // Invalidating skips the slide animation and places every slot directly at its target.
      if (invalidate) for (var i = 0; i < elements.Count; i++) itemTransform(elements[i]).localPosition = slotPosition(i);
    }

    public void setPageAnimated(int index) => setPage(index);
    public void nextPage() => setPage(page + 1);
    public void prevPage() => setPage(page - 1);

    public void handleCarouselSwipe(SwipeDirection direction) {
      if (freezeCarouselMovement) return;
      // A left swipe goes to the next slot, and a right swipe goes to the previous one.
      if (direction == SwipeDirection.Left) nextPage();
      else if (direction == SwipeDirection.Right) prevPage();
    }

    void setPage(int index) {
      // Clamps to valid indices: with 3 slots, page 5 becomes 2 and page -1 becomes 0. An empty
      // list gives page 0 and no current element.
      page = elements.Count == 0 ? 0 : Mathf.Clamp(index, 0, elements.Count - 1);
      _currentElement.value = elements.Count == 0 ? Option<BlockInventorySlot>.None : F.some(elements[page]);
    }

    public void Update() {
      // Each frame covers a fraction of the remaining distance: at 60 fps and speed 10, t is about
      // 0.17.
      var t = Mathf.Clamp01(Time.deltaTime * _slideSpeed);
      for (var i = 0; i < elements.Count; i++) {
        var tr = itemTransform(elements[i]);
        tr.localPosition = Vector3.Lerp(tr.localPosition, slotPosition(i), t);
      }
    }

    /// <summary>
    /// The current page sits at x = 0: with spacing 100 and page 1, slot 3 is at 200.
    /// </summary>
    Vector3 slotPosition(int index) => new Vector3((index - page) * _spacing, 0, 0);
    static Transform itemTransform(ICarouselItem item) => item.gameObject.transform;
  }
}
