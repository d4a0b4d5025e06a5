/*
 * Shows the selected upgradable item in the UI and keeps it current. Init takes the serialized
 * texts, images and outline of a binding and subscribes them to a reactive selection. Each emitted
 * level rewrites the sprite, border colour, title, description, level label, upgrade text
 * visibility and progress bar width. The subscription is tied to the binding's game object.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Code.Blocks;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Reactive;
using com.tinylabproductions.TLPLib.Utilities;

namespace Assets.Code.Blocks {
  public class SelectedUpgradableBinding : MonoBehaviour {
    [SerializeField, NotNull] Text selectedItemName;
    [SerializeField, NotNull] Text selectedItemDescription;
    [SerializeField, NotNull] Text selectedItemLevelNumber;
    [SerializeField, NotNull] Text upgradeText;
    [SerializeField, NotNull] Image selectedItemImage;
    [SerializeField, NotNull] Image selectedItemProgressionSlider;
    [SerializeField, NotNull] SuperOutline border;

    public class Init {
      public Init(
        SelectedUpgradableBinding backing,
        IRxVal<UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>> selectedUpgradable,
        MinecraftColorsSO minecraftColors
      ) {
        backing.selectedItemImage.preserveAspect = true;

        // Flattening means that choosing another item or levelling up the current one both trigger
        // a refresh.
        selectedUpgradable.flatMap(a => a.currentLevel).subscribe(
          backing.gameObject,
          upgradableLevel => {
            backing.selectedItemImage.sprite = upgradableLevel.data.visual;
            backing.border.effectColor = minecraftColors.upgradeColor(upgradableLevel.levelIndex);
            // Title, description and level list come from the selection's current value, not from
            // the emitted level.
            var upgradable = selectedUpgradable.value.upgradable;
            backing.selectedItemName.text = upgradable.title;
            backing.selectedItemDescription.text = upgradable.description;
            // No next level price means the top level, so the label reads "Max"; otherwise it
            // shows the 1-based index in two digits, so index 4 shows "05".
            backing.selectedItemLevelNumber.text = 
              upgradableLevel.nextLevelPrice.isNone 
              ? "Max"
              : String.Format("{0:00}", upgradableLevel.levelIndex + 1);
            backing.upgradeText.gameObject.SetActive(upgradableLevel.nextLevelPrice.isSome);
            var selectedItemProgressionSliderLocalScale = backing.selectedItemProgressionSlider.transform.localScale;
            var levelLenght = MathUtils.remap01(upgradableLevel.levelIndex, new FRange(0, upgradable.levels.Count));
            // A NaN or infinite ratio becomes 0 so the bar's X scale stays finite, and Y and Z
            // keep their old values.
            backing.selectedItemProgressionSlider.transform.localScale = 
              selectedItemProgressionSliderLocalScale
                .withX(float.IsNaN(levelLenght) || float.IsInfinity(levelLenght) ? 0: levelLenght);
          }  
        );
      }
    }
  }
}
