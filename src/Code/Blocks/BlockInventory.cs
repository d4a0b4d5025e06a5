/*
 * Keeps a scrolling carousel of inventory slots, one per block type held, with a reactive count
 * for each. Init wires the serialized scene references: adding blocks of a new type clones a slot,
 * and consuming a type's whole count removes and destroys its slot. The carousel can page only
 * when it holds more than four slots, and any swipe, page-button click or slot click is merged
 * into one touch stream. Each slot and page arrow is drawn at half alpha while the inventory is
 * disabled.
 */
using System;
using System.Collections.Generic;
using Code.Blocks;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Components.Swiping;
using com.tinylabproductions.TLPLib.Components.ui;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Graphic = UnityEngine.UI.Graphic;
using Image = UnityEngine.UI.Image;
using SwipeDirection = com.tinylabproductions.TLPLib.Components.Swiping.SwipeDirection;

namespace Code.Blocks {
  using com.tinylabproductions.TLPLib.Reactive;
  public class BlockInventory : MonoBehaviour {
    
    [SerializeField, NotNull] private BlockInventoryCarousel slotCarousel;
    [SerializeField, NotNull] private SwipeMonoBehaviour swipe;
    [SerializeField, NotNull] private UIClickForwarder nextCarouselPage, previousCarouselPage;
    [SerializeField, NotNull] private Image nextCarouselPageVisual, previousCarouselPageVisual;
    [SerializeField, NotNull] private UIDownScale nextCarouselPageDownScale, previousCarouselPageDownScale;
    [SerializeField, NotNull] private BlockInventorySlot slotPrefab;
    
    /// <summary>
    /// Pairs a type's reactive count with its slot view, and equality compares both fields.
    /// </summary>
    public struct SlotData : IEquatable<SlotData> {
      public readonly IRxRef<uint> amountOfItem;
      public readonly BlockInventorySlot slotView;

      public SlotData(IRxRef<uint> amountOfItem, BlockInventorySlot slotView) {
        this.amountOfItem = amountOfItem;
        this.slotView = slotView;
      }

      public override string ToString() =>
        $"SlotData(amountOfItem: {amountOfItem}, slotView: {slotView})";

      /// <summary>
      /// Combines the two field hashes with the multiplier 397, and a null field counts as 0.
      /// </summary>
      public override int GetHashCode() {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ (amountOfItem == null ? 0 : amountOfItem.GetHashCode());
        hashCode = (hashCode * 397) ^ (slotView == null ? 0 : slotView.GetHashCode());
        return hashCode;
      }

      public bool Equals(SlotData other) =>
        amountOfItem.Equals(other.amountOfItem) && slotView.Equals(other.slotView);

      public override bool Equals(object obj) {
        if (obj == null) return false;
        return obj is SlotData && Equals((SlotData) obj);
      }

      public static bool operator ==(SlotData left, SlotData right) => left.Equals(right);
      public static bool operator !=(SlotData left, SlotData right) => !left.Equals(right);
    }

    /// <summary>
    /// Subscriptions registered on dt end when Dispose runs, while those tied to backing or slot
    /// game objects end with those objects.
    /// </summary>
    public class Init : IDisposable {
      private readonly BlockInventory backing;
      private readonly DisposableTracker dt = new DisposableTracker();
      private readonly IRxVal<bool> inventoryEnabled;
      private readonly Fn<BlockType, IRxVal<uint>> getMaxSizeInInventory;
      public readonly Dictionary<BlockType, SlotData> blocksOwned = new Dictionary<BlockType, SlotData>();
      private readonly IRxRef<Option<BlockType>> _currentlySelectedBlockType = RxRef.a(Option<BlockType>.None);
      private readonly Subject<Unit> anyCarouselItemClicked = new Subject<Unit>();

      public IRxVal<Option<BlockType>> currentlySelectedBlockType => _currentlySelectedBlockType;

      public readonly IObservable<Unit> inventoryTouch;
      private readonly IRxVal<bool> allowCarouselToMove;

      public Init(
        BlockInventory backing, IRxVal<bool> inventoryEnabled,
        Fn<BlockType, IRxVal<uint>> getMaxSizeInInventory
      ) {
        this.backing = backing;
        this.inventoryEnabled = inventoryEnabled;
        this.getMaxSizeInInventory = getMaxSizeInInventory;
        // Emits a unit for each swipe, each click on either page button and each slot click.
        inventoryTouch =
          backing.swipe.swipe.map(_ => F.unit)
          .join(backing.previousCarouselPage.onClick)
          .join(backing.nextCarouselPage.onClick)
          .join(anyCarouselItemClicked);
        // Recomputed only when the carousel's current element changes: with 5 slots this gives
        // true and with 4 it gives false.
        allowCarouselToMove = backing.slotCarousel.currentElement.map(a => backing.slotCarousel.elementsCount > 4);
        allowCarouselToMove.subscribe(
          backing.gameObject, allowToMove => {
            // Freezes the carousel and hides both page buttons when paging is not allowed.
            backing.slotCarousel.freezeCarouselMovement = !allowToMove;
            backing.previousCarouselPageDownScale.gameObject.SetActive(allowToMove);
            backing.nextCarouselPageDownScale.gameObject.SetActive(allowToMove);
          }
        );

        // Page-button clicks are dropped while paging is not allowed.
        void onCarouselDirectionOnClick(
          IObservable<Unit> directionClick,
          Action<BlockInventoryCarousel> onDirectionClick
        ) => directionClick.filter(_ => allowCarouselToMove.value)
             .subscribe(dt, _ => onDirectionClick(backing.slotCarousel));
        
        onCarouselDirectionOnClick(backing.nextCarouselPage.onClick, c => c.nextPage());
        onCarouselDirectionOnClick(backing.previousCarouselPage.onClick, c => c.prevPage());
        backing.slotCarousel.currentElement.subscribe(
          dt, slotOpt => {
            // When the carousel has no current element, nothing runs, so the previous selection
            // stays in place.
            foreach (var slot in slotOpt) _currentlySelectedBlockType.value = slot.type;
          }
        );
        backing.swipe.swipe.subscribe(dt, backing.slotCarousel.handleCarouselSwipe);

        inventoryEnabled.subscribe(dt, setInventoryVisuals);
      }

      /// <summary>
      /// Uses alpha 1 when enabled and 0.5 otherwise, and the page arrows also dim when paging is
      /// not allowed.
      /// </summary>
      private void setInventoryVisuals(bool enabled) {
        foreach (var pair in blocksOwned) 
          colorComponent(pair.Value.slotView, colorEnabled(enabled));
        colorImage(
          backing.previousCarouselPageVisual,
          colorEnabled(enabled && allowCarouselToMove.value)
        );
        colorImage(
          backing.nextCarouselPageVisual,
          colorEnabled(enabled && allowCarouselToMove.value)
        );
      }
      
      Option<SlotData> getSlotData(BlockType type) => blocksOwned.get(type);

      /// <summary>
      /// Appends the clone without invalidating the carousel, then animates to its index. For
      /// example, the third slot added goes to index 2.
      /// </summary>
      SlotData createNewSlot(BlockType type) {
        var slot = backing.slotPrefab.clone(parent: backing.slotCarousel.transform);
        slot.setBlockType(type);
        backing.slotCarousel.editElements(elements => elements.Add(slot), invalidate: false);
        var elementIndex = backing.slotCarousel.elementsCount - 1;
        backing.slotCarousel.setPageAnimated(elementIndex);
        // A click pages the carousel to this slot and adds a unit to the shared touch stream.
        slot.clickedOn.subscribe(
          slot.gameObject, blockTypeOpt => {
            var index = backing.slotCarousel.indexOf(slot);
            backing.slotCarousel.setPageAnimated(index);
            anyCarouselItemClicked.push(F.unit);
          }
        );
        // Only the current slot shows its border, and the current item is moved to last sibling so
        // it draws above the others.
        backing.slotCarousel.currentElement.subscribe(
          slot.gameObject, current => {
            slot.border.setEnabled(current.valueOut(out var slotView) && slot == slotView);
            foreach (var carouselItem in current) carouselItem.transform.SetAsLastSibling();
          }
        );
        var newSlotData = new SlotData(RxRef.a(0u), slot);
        // Shows the full-inventory text when the count equals the type's max and the number
        // otherwise. With a max of 10, a count of 10 shows the text and 7 shows "7".
        getMaxSizeInInventory(type).zip(
          newSlotData.amountOfItem,
          (maxSize, _amountOfItem) => (maxSize != _amountOfItem).opt(_amountOfItem)
        ).subscribe(
          slot.gameObject, _amount => {
            if (_amount.valueOut(out var amount)) {
              newSlotData.slotView.setBlockAmount(amount);
            }
            else {
              newSlotData.slotView.setFullInventoryText();
            }
          }
        );
        // Dictionary.Add throws on a duplicate key, and this method is reached only from addBlocks
        // when the type has no slot.
        blocksOwned.Add(type, newSlotData);

        // Gives the new slot's graphics the alpha that matches the current enabled state.
        setInventoryVisuals(inventoryEnabled.value);

        return newSlotData;
      }
      
      public void addBlocks(BlockType type, uint amount) {
        // A new slot starts at 0, so its first count equals the amount added.
        var data = getSlotData(type)
          .getOrElse(() => createNewSlot(type));
        data.amountOfItem.value += amount;
      }

      /// <summary>
      /// The count is not clamped. If it exceeds the amount it is reduced, so 5 minus 3 leaves 2.
      /// Otherwise the slot is removed and destroyed, so consuming 5 of 5, or 6 of 5, drops the
      /// type. An unknown type does nothing.
      /// </summary>
      public void consumeBlocks(BlockType type, uint amount) {
        foreach (var slotData in getSlotData(type)) {
          if (slotData.amountOfItem.value > amount)
            slotData.amountOfItem.value -= amount;
          else {
            backing.slotCarousel.editElements(
              elements => {
                elements.Remove(slotData.slotView);
                Destroy(slotData.slotView.gameObject);
              }, 
              invalidate: false
            );
            blocksOwned.Remove(type);
            
            setInventoryVisuals(inventoryEnabled.value);
          }
        }
      }

      public uint amountOfBlocks(BlockType type) {
        var result = getSlotData(type);
        // Returns 0 for a type without a slot.
        return result.fold(0u, a => a.amountOfItem.value);
      }

      public void Dispose() => dt.Dispose();
      
      static void colorComponent(Component c, float a) {
        // Passing true includes inactive children, so hidden graphics also get the new alpha.
        foreach (var graphic in c.GetComponentsInChildren<Graphic>(true))
          colorImage(graphic, a);
      }
      
      static float colorEnabled(bool boo) => boo ? 1f : 0.5f;
      
      /// <summary>
      /// Changes only the alpha and keeps the RGB.
      /// </summary>
      static void colorImage(Graphic g, float a) => g.color = g.color.withAlpha(a);

    }
  }
}
