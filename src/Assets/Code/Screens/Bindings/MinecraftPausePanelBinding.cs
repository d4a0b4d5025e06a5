/*
 * Wires a pause panel at runtime: three tabs (tools, shop and settings), a no-ads button, a
 * buy-coins dialog and an upgrades-and-consumables sub-binding. The MonoBehaviour only holds
 * serialized references. The nested Init constructor connects them: it animates the shown coin
 * count after purchases or free coins, shows or hides the no-ads button from a reactive flag, and
 * switches tabs on header clicks or when a purchase lacks coins. The dialog and every subscription
 * go to one tracker, so disposing Init releases them together.
 */
using System;
using System.Collections;
using Assets.Code.Blocks;
using Assets.Code.Currency;
using Assets.Code.Init.ScreensInitPart;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using Code.Blocks;
using com.tinylabproductions.TLPGame.Purchases;
using com.tinylabproductions.TLPGame.tlpiab;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Tween.fun_tween;
using JetBrains.Annotations;
using UnityEngine;
using static com.tinylabproductions.TLPLib.Tween.fun_tween.TweenOps;

namespace Assets.Code.Screens.Bindings {
  using com.tinylabproductions.TLPLib.Reactive;

  /// <summary>
  /// Binding for <see cref="PausePanelBinding"/> with minecraft upgrades.
  /// </summary>
  public class MinecraftPausePanelBinding : MonoBehaviour {
    [SerializeField, NotNull] PausePanelBinding _pausePanelBinding;
    [NotNull] public PausePanelBinding pausePanelBinding => _pausePanelBinding;
    [SerializeField, NotNull] MinecraftUpgradesAndConsumablesBinding minecraftUpgradesAndConsumablesBinding;
    [SerializeField] Tab toolsTab;
    [SerializeField] Tab shopTab;
    [SerializeField] Tab settingsTab;
    [SerializeField, NotNull] UIClickForwarder noAds;
    [SerializeField, NotNull] MinecraftColorsSO minecraftColors;

    /// <summary>
    /// Pairs a header toggle with the panel it reveals. ActivateTab uses equality on both
    /// references to decide which tab stays on.
    /// </summary>
    [Serializable]
    public struct Tab : IEquatable<Tab> {
      [SerializeField, NotNull] ToggleBinding _header;
      public ToggleBinding header => _header;
      [SerializeField, NotNull] GameObject _panel;
      public GameObject panel => _panel;

      public Tab(ToggleBinding _header, GameObject _panel) {
        this._header = _header;
        this._panel = _panel;
      }

      public override string ToString() => $"Tab(_header: {_header}, _panel: {_panel})";
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          // Each field is folded in by multiplying by 397 and XOR-ing. A null field adds 0, so a
          // Tab with both fields null hashes to 0.
          hashCode = (hashCode * 397) ^ (_header == null ? 0 : _header.GetHashCode());
          hashCode = (hashCode * 397) ^ (_panel == null ? 0 : _panel.GetHashCode());
          return hashCode;
        }
      }
      public bool Equals(Tab other) => Equals(_header, other._header) && Equals(_panel, other._panel);
      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is Tab && Equals((Tab) obj);
      }
      public static bool operator ==(Tab left, Tab right) => left.Equals(right);
      public static bool operator !=(Tab left, Tab right) => !left.Equals(right);
    }

    public class Init : IDisposable {
      readonly MinecraftUpgradesAndConsumablesBinding.Init upgradesAndConsumables;
      public IObservable<UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>> purchasedConsumable =>
        upgradesAndConsumables.purchasedConsumable;

      /// <summary>
      /// Owns the buy-coins dialog and all subscriptions made in the constructor. Dispose tears
      /// them all down at once.
      /// </summary>
      readonly IDisposableTracker tracker = new DisposableTracker();
      public void Dispose() => tracker.Dispose();

      public Init(
        MinecraftPausePanelBinding backing,
        global::Code.Blocks.MinecraftUpgradables.MinecraftUpgradeModels upgradeModels,
        IScreen<ScreensEnum> playScreen, BuyCoinsDialog createBuyCoinsDialog,
        GameCoinsModel gameCoins, IRxVal<bool> showNoAdsButton, IObserver<ScreenEvent> eventStream,
        Option<ITLPIAB> iab
      ) {
        {
          // The dialog is parented under the shop tab's panel. After a purchase, it calls
          // updateCoins to animate the balance.
          var buyCoinsDialogBinding =
            createBuyCoinsDialog(playScreen, backing.shopTab.panel.transform, iap => updateCoins());
          buyCoinsDialogBinding
            .freeCoinsCollected.subscribe(tracker, _ => updateCoins());
          tracker.track(buyCoinsDialogBinding);
          // Tweens viewCoins from its current value to savedCoins over 1 second with linear
          // easing. intCeiled rounds each step up to an int. The coroutine runs on the backing
          // MonoBehaviour.
          void updateCoins() => backing.StartCoroutine(
            playTween(
              Tweener.a(
                intCeiled.tween(gameCoins.viewCoins, gameCoins.savedCoins, false, Eases.linear, 1f),
                gameCoins.viewCoins,
                (c, _, __) => gameCoins.viewCoins = c
              )
            )
          );
          // Each frame sets the timeline to duration × progress, so a 1 s tween at progress 0.5
          // sits at 0.5 s. The clock is real time but pauses while an ad shows. The final call
          // after the loop lands exactly on the end value, even if the last sample fell short of
          // 1.
          IEnumerator playTween(TweenTimelineElement t) {
            foreach (var progress in new CoroutineInterval(
              t.duration.seconds(), TimeContext.realTimeButPauseWhenAdIsShowing
            )) {
              t.setRelativeTimePassed(0f, t.duration * progress.value, true, false);
              yield return null;
            }
            t.setRelativeTimePassed(0f, t.duration, true, false);
          }
        }
        showNoAdsButton.subscribe(tracker, backing.noAds.gameObject.SetActive);
        // The flag is checked again at click time, so a click while the flag is false pushes no
        // event.
        backing.noAds.onClick.filter(_ => showNoAdsButton.value).subscribe(tracker, _ => eventStream.push(ScreenEventNoAdsClicked.instance));

        var tabs = new[] { backing.toolsTab, backing.shopTab, backing.settingsTab };
        upgradesAndConsumables = new MinecraftUpgradesAndConsumablesBinding.Init(
          backing.minecraftUpgradesAndConsumablesBinding, upgradeModels, gameCoins, backing.minecraftColors
        );
        // A purchase the player cannot afford switches to the shop tab, where coins can be bought.
        upgradesAndConsumables.notEnoughMoneyForPurchasing.subscribe(tracker, _ => ActivateTab(backing.shopTab));

        // The tools tab is active first, before any header click is observed.
        ActivateTab(backing.toolsTab);
        // Each header's clicks are mapped to their own Tab and merged into one stream.
        tabs.map(tab => tab.header.uiClick.map(_ => tab)).joinAll().subscribe(tracker, ActivateTab);

        void ActivateTab(Tab activatedTab) {
          // Opening settings reports a store view to each billing-supported store that the IAB
          // option yields. With no IAB, nothing is reported.
          if (activatedTab == backing.settingsTab)
            // fire supported IAB stuff
            foreach (var supportedIAB in
                iab.flatMap(iab_ => iab_.billingSupported.value).flatten()
            ) supportedIAB.trackStoreView();

          // Only the matching tab keeps its header enabled and its panel shown. A tab matching
          // none of the three would hide them all.
          foreach (var tab in tabs) { 
            tab.header.setEnabled(tab == activatedTab);
            tab.panel.SetActive(tab == activatedTab);
          }
        }
      }
    }
  }
}
