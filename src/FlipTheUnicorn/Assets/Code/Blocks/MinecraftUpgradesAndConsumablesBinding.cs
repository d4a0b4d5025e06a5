/*
 * Builds the tool and consumable shop panel: one selectable icon per tool and per purchasable
 * model, a detail view, and upgrade and purchase buttons that spend coins. One reactive reference
 * holds the selected model, and the icons, detail view, price labels and both click handlers all
 * read it. Upgrading deducts the next level's price and calls upgrade on the model; purchasing
 * deducts the purchase price and pushes the model to purchasedConsumable. When coins are short,
 * either button pushes to notEnoughMoneyForPurchasing and leaves coins unchanged. Every
 * subscription is bound to the backing game object.
 */
using Assets.Code.Models;
using Code.Blocks;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Components.ui;
using com.tinylabproductions.TLPLib.Data.typeclasses;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Code.Blocks {
  public class MinecraftUpgradesAndConsumablesBinding : MonoBehaviour {
    [NotNull, SerializeField] MinecraftUpgradeBinding upgradeBindingPrefab;
    [NotNull, SerializeField] Transform toolsGridLayout, purchasablesGridLayout;
    [NotNull, SerializeField] Text upgradePrice, purchasePrice;
    [NotNull, SerializeField] UIClickForwarder upgradeClickForwarder, purchaseClickForwarder;
    [NotNull, SerializeField] UIDownScale upgradeDownScale;
    [NotNull, SerializeField] SelectedUpgradableBinding selectedUpgradableBinding;

    /// <summary>
    /// All wiring happens in the constructor; callers learn purchase outcomes only through the two
    /// public streams.
    /// </summary>
    public class Init {
      readonly Subject<Unit> _notEnoughMoneyForPurchasing = new Subject<Unit>();
      readonly Subject<UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>> _purchasedConsumable = 
        new Subject<UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>>();

      public IObservable<Unit> notEnoughMoneyForPurchasing => _notEnoughMoneyForPurchasing;
      public IObservable<UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>> purchasedConsumable => _purchasedConsumable;

      public Init(
        MinecraftUpgradesAndConsumablesBinding backing, global::Code.Blocks.MinecraftUpgradables.MinecraftUpgradeModels upgradeModels, 
        GameCoinsModel gameCoins, MinecraftColorsSO minecraftColors
      ) {
        // The first tool starts selected, so tools must hold at least one model or this index
        // fails.
        var selectedUpgradeModel = RxRef.a(upgradeModels.tools[0]);

        // Creates the icon for the model and selects the model when the icon is clicked.
        void createSelectIcon(UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>> upgradeModel, Transform parent) =>
          new MinecraftUpgradeBinding.Init(
            Instantiate(backing.upgradeBindingPrefab, parent), 
            upgradeModel.currentLevel,
            upgradeModel.upgradable.initialValue.asPurchasable.isSome,
            selectedUpgradeModel.map(a => a == upgradeModel),
            minecraftColors
          ).onClick.subscribe(backing.gameObject, _ => selectedUpgradeModel.value = upgradeModel);

        foreach (var upgradeModel in upgradeModels.tools) createSelectIcon(upgradeModel, backing.toolsGridLayout);
        // Purchasables is walked as key-value pairs, and only the keys become icons.
        foreach (var kvp in upgradeModels.purchasables) createSelectIcon(kvp.Key, backing.purchasablesGridLayout);

        // The detail view gets the same selection reference, so it follows icon clicks.
        new SelectedUpgradableBinding.Init(backing.selectedUpgradableBinding, selectedUpgradeModel, minecraftColors).forSideEffects();

        // Update upgrade binding when level changes
        selectedUpgradeModel.flatMap(upgradeModel => upgradeModel.currentLevel).subscribe(backing.gameObject,
          upgradableLevel => {
            // flatMap switches to the newly selected model's level stream, so these labels refresh
            // on selection changes and on level-ups. Press scaling stays on only while a next
            // level exists.
            backing.upgradeDownScale.enabled = upgradableLevel.nextLevelPrice.isSome;
            // A missing next-level price means max level: a tool on its last level shows "Max
            // Level" instead of a number.
            backing.upgradePrice.text = upgradableLevel.nextLevelPrice.fold("Max Level", i => Str.s(i));
            // The purchase label is set only for purchasable levels. Otherwise it keeps its
            // previous text, while the button itself is hidden by the subscription below.
            foreach (var purchasable in upgradableLevel.data.asPurchasable)
              backing.purchasePrice.text = Str.s(purchasable.purchasePrice);
          }
        );

        // Show the purchase button only when the selection is purchasable
        selectedUpgradeModel.subscribe(backing.gameObject,
          upgradable => backing.purchaseClickForwarder.gameObject.SetActive(upgradable.currentLevel.value.data.asPurchasable.isSome)
        );

        backing.upgradeClickForwarder.onClick.subscribe(backing.gameObject, _ => {
          var upgradeModel = selectedUpgradeModel.value;
          var price = upgradeModel.currentLevel.value.nextLevelPrice;
          // Looping over the option runs the body only when a next-level price exists, so clicks
          // at max level do nothing. Example: with 120 coins and a price of 100, coins drop to 20
          // and the model upgrades; with 80 coins only the not-enough signal fires.
          foreach (var i in price) {
            if (gameCoins.coins >= i) {
              gameCoins.coins -= i;
              upgradeModel.upgrade();
            } else
              _notEnoughMoneyForPurchasing.push(F.unit);
          }
        });
        backing.purchaseClickForwarder.onClick.subscribe(backing.gameObject, _ => {
          var upgradeModel = selectedUpgradeModel.value;
          // Same coin check for consumables. The price is deducted and the model is pushed to
          // purchasedConsumable, while its level is left unchanged here.
          foreach (var purchasable in upgradeModel.currentLevel.value.data.asPurchasable) {
            if (gameCoins.coins >= purchasable.purchasePrice) {
              gameCoins.coins -= purchasable.purchasePrice;
              _purchasedConsumable.push(upgradeModel);
            }
            else
              _notEnoughMoneyForPurchasing.push(F.unit);
          }
        });
      }
    }
  }
}
