/*
 * Binds one upgrade item view to reactive state. The item sprite follows the current upgrade
 * level, selection drives the sorting layer, the press down-scaling and the size, and the border
 * colour comes from the level and the selection together. The border shape is fixed once from the
 * purchasable flag. Every subscription is given the backing game object, and clicks are exposed
 * through Init.onClick.
 */
using Code.Blocks;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Components.sorting_layer;
using com.tinylabproductions.TLPLib.Components.ui;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Blocks {
  public class MinecraftUpgradeBinding : MonoBehaviour {
    [SerializeField, NotNull] Image _itemImage;
    [SerializeField, NotNull] SuperOutline roundBorder;
    [SerializeField, NotNull] SuperOutline squareBorder;
    [SerializeField, NotNull] UIClickForwarder _clickForwarder;
    [SerializeField, NotNull] UIDownScale uiDownScale;
    [SerializeField, NotNull] CanvasSortingLayer canvasSortingLayer;
    [SerializeField, NotNull] SortingLayerReference defaultSorting;
    [SerializeField, NotNull] SortingLayerReference selectedSorting;

    /// <summary>
    /// Every subscription is wired in the constructor, so building one Init is the whole setup for
    /// a view; onClick only forwards the click forwarder's stream.
    /// </summary>
    public class Init {
      readonly MinecraftUpgradeBinding backing;
      public IObservable<Unit> onClick => backing._clickForwarder.onClick;

      public Init(
        MinecraftUpgradeBinding backing,
        IRxVal<UpgradableLevel<UpgradeDataWithVisual>> upgrade,
        bool purchasable,
        IRxVal<bool> isSelected,
        MinecraftColorsSO minecraftColors
      ) {
        this.backing = backing;
        isSelected.subscribe(
          gameObject: backing.gameObject,
          act: selected => {
            backing.canvasSortingLayer.apply(selected ? backing.selectedSorting : backing.defaultSorting);
            // While selected, press down-scaling is switched off and x and y are set to 1.1, so
            // the item draws 10% larger; deselecting restores both to 1.
            backing.uiDownScale.enabled = !selected;
            
            var scale = selected ? 1.1f : 1f;
            backing.transform.localScale = 
              backing.transform.localScale.with3(scale.some(), scale.some());
          }
        );

        backing._itemImage.preserveAspect = true;
        
        // Exactly one border is shown, square for purchasable items and round otherwise, and this
        // does not change later.
        backing.roundBorder.gameObject.SetActive(!purchasable);
        backing.squareBorder.gameObject.SetActive(purchasable);
        upgrade.subscribe(backing.gameObject, upgradeLevel => backing._itemImage.sprite = upgradeLevel.data.visual);

        var selectionColor = minecraftColors.selectedUpgrade;
        
        // Selection wins over level: a selected item uses selectedUpgrade at any level, while an
        // unselected item at level index 2 uses upgradeColor(2). Both borders get the colour, so
        // the visible one always shows it.
        upgrade
          .zip(isSelected, (upgradeLevel, selected) => selected 
            ? selectionColor
            : minecraftColors.upgradeColor(upgradeLevel.levelIndex)
          )
          .subscribe(backing.gameObject, color => {
            backing.roundBorder.effectColor = color;
            backing.squareBorder.effectColor = color;
          });
      }
    }
  }
}
