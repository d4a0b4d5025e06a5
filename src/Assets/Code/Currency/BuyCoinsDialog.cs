/*
 * Wires a buy-coins dialog's Unity UI to coin in-app purchase products and rewarded ads. The
 * serialized binding holds the buttons, an optional close button and an optional free-coins
 * section, and constructing the nested Init does the wiring. When the IAB future completes, each
 * button is paired by index with a product, filled with price and amount text, and its clicks are
 * merged into one stream that pushes buying requests onto the shared subject. When the ads future
 * completes, the free-coins section shows while a rewarded ad is available, and a fully watched ad
 * adds coins and saves them. Subscriptions go into one tracker that Init's Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using DG.Tweening;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using com.tinylabproductions.TLPGame.AdNetworks;
using com.tinylabproductions.TLPGame.Purchases;
using com.tinylabproductions.TLPGame.tlpiab;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Logger;
using com.tinylabproductions.TLPLib.unity_serialization;
using com.tinylabproductions.TLPLib.validations;
using JetBrains.Annotations;
using Assets.modules.screen_controller;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Convert = System.Convert;

namespace Assets.Code.Currency {
  using com.tinylabproductions.TLPLib.Reactive;
  public class BuyCoinsDialogBinding : MonoBehaviour {
    [NotNull, SerializeField, FormerlySerializedAs("buyCoinsButtons"), NonEmpty]
    List<BuyCoinsButton> _buyCoinsButtons;
    
    [NotNull, SerializeField] UnityOptionUIClickForwarder closeButton;
    
    /// <summary>
    /// Used with string.Format, where {0} becomes the product's extra amount.
    /// </summary>
    [NotNull, SerializeField] string extraCoinsNumberFormatting = "+ {0} free!";

    [Serializable] class UnityOptionFreeCoins : UnityOption<FreeCoinsBinding> {}
    
    [NotNull, SerializeField] UnityOptionFreeCoins freeCoinsOpt;
    
    public class Init : IDisposable {
      public Option<IObservable<Unit>> closeButtonClick;
      
      public Init(
        BuyCoinsDialogBinding backing,
        IScreen<ScreensEnum> screen,
        Future<ITLPSupportedIAB> iabF,
        ImmutableList<VirtualCurrencyIAP> coinsIAPs,
        Subject<Assets.Code.Init.PurchasesInitPartFKRs.BuyingCoins> coinButtonPressed,
        Action<VirtualCurrencyIAP> onPurchaseSuccess,
        IRxVal<bool> adsDisabled,
        Future<TLPAds> adsF,
        GameCoinsModel gameCoins
      ) {
        var closeButton = backing.closeButton.value;
        closeButtonClick = closeButton.map(clickForwarder => clickForwarder.onClick);
        
        // A mismatch is only logged; pairing below still runs and uses the overlap.
        if (backing._buyCoinsButtons.Count != coinsIAPs.Count) {
          Log.d.error(
            $"Buy coins IAP purchase count ({coinsIAPs.Count}) should be == to button count in the buy coins dialog " +
            $"({backing._buyCoinsButtons.Count})!"
          );
        }
        
        iabF.onComplete(iab => {
          // coinsIAPs.get(idx) yields no value past the list's end, so with 5 buttons and 4
          // products the fifth button gets no visuals or click stream, and products beyond the
          // button count are never offered.
          backing._buyCoinsButtons
            .collect((currentButton, idx) =>
                coinsIAPs.get(idx).map(iap => {
                    setButtonVisual(
                      currentButton, iap, iab, backing.extraCoinsNumberFormatting, adsDisabled, tracker
                    );
                    // Each click maps to its own product, so the joined stream carries which
                    // product was chosen.
                    return currentButton.button.onClick.map(_ => iap);
                  })
             )
            .joinAll()
            .subscribe(tracker, iap => coinButtonPressed.push(
              new Assets.Code.Init.PurchasesInitPartFKRs.BuyingCoins(iap, onPurchaseSuccess)
            ));
        });
        
        foreach (var freeCoins in backing.freeCoinsOpt.value) {
          // Hidden until the ads future resolves and reports a rewarded ad as available.
          freeCoins.freeCoinsContainer.gameObject.SetActive(false);
          adsF.onComplete(ads => {
            ads.rewardedAdAvailable.subscribe(tracker, freeCoins.freeCoinsContainer.gameObject.SetActive);
            freeCoins.clickForwarded.onClick.subscribe(tracker, _ => {
              // If showRewarded gives no value, no ad is shown and the click does nothing.
              foreach (var videoWatchedF in
                ads.showRewarded(screen.baseScreenName).map(result => result.videoWatched)
              ) {
                videoWatchedF.onComplete(fullyWatched => {
                  // A partly watched ad grants nothing; coins are saved to disk before
                  // freeCoinsCollected fires, so listeners see the stored total.
                  if (fullyWatched) {
                    gameCoins.savedCoins += freeCoins.freeCoinsAmount;
                    gameCoins.saveOnDisk();
                    _freeCoinsCollected.push(F.unit);
                  }
                });
              }
            });
          });
        }
      }

      static void setButtonVisual(
        BuyCoinsButton currentButton, VirtualCurrencyIAP iap, ITLPSupportedIAB iab, string extraCoinsNumberFormatting,
        IRxVal<bool> adsDisabled, IDisposableTracker tracker
      ) {
        // Placeholder from the configured price, for example 199 cents gives "1.99"; it is
        // replaced by the store's display price once that future completes.
        currentButton.price.text = $"{iap.price(iab.store.storeKind).cents * 0.01:F}";
        iab.getState(iap).storePrice.onComplete(price => currentButton.price.text = price.displayPrice);
        currentButton.amount.text = iap.amount.ToString();
        
        foreach (var noAds in currentButton.noAds.value)
          adsDisabled.subscribe(tracker, disabled => noAds.SetActive(iap.onPurchaseDisablesAds && !disabled));

        foreach (var freeAmount in currentButton.freeAmount.value)
          freeAmount.text = iap.extraAmount > 0 ? string.Format(extraCoinsNumberFormatting, iap.extraAmount) : "";

      }
      
      public IObservable<Unit> freeCoinsCollected { get { return _freeCoinsCollected; } }
      /// <summary>
      /// Fires once per fully watched rewarded ad, after the coins are saved.
      /// </summary>
      readonly Subject<Unit> _freeCoinsCollected = new Subject<Unit>();
      
      /// <summary>
      /// Ends the button, ad-availability and free-coins click subscriptions made in the
      /// constructor.
      /// </summary>
      public void Dispose() { tracker.Dispose(); }
      readonly DisposableTracker tracker = new DisposableTracker();
    }

    /// <summary>
    /// Lets callers compare the button count with the number of products they pass to Init.
    /// </summary>
    public int buyCoinsButtonCount => _buyCoinsButtons.Count;

    [Serializable]
    public struct FreeCoinsBinding : IEquatable<FreeCoinsBinding> {
      [SerializeField, NotNull] UIClickForwarder _clickForwarded;
      [SerializeField, NotNull] GameObject _freeCoinsContainer;
      [SerializeField] int _freeCoinsAmount;

      public FreeCoinsBinding(UIClickForwarder _clickForwarded, GameObject _freeCoinsContainer, int _freeCoinsAmount) {
        this._clickForwarded = _clickForwarded;
        this._freeCoinsContainer = _freeCoinsContainer;
        this._freeCoinsAmount = _freeCoinsAmount;
      }

      public UIClickForwarder clickForwarded => _clickForwarded;

      public GameObject freeCoinsContainer => _freeCoinsContainer;

      public int freeCoinsAmount => _freeCoinsAmount;
      public override string ToString() {
        return $"FreeCoinsBinding(_clickForwarded: {_clickForwarded}, _freeCoinsContainer: {_freeCoinsContainer}, _freeCoinsAmount: {_freeCoinsAmount})";
      }

      /// <summary>
      /// Combines the three fields with multiplier 397; unchecked lets the products wrap instead of
      /// throwing.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ (_clickForwarded != null ? _clickForwarded.GetHashCode() : 0);
          hashCode = (hashCode * 397) ^ (_freeCoinsContainer != null ? _freeCoinsContainer.GetHashCode() : 0);
          hashCode = (hashCode * 397) ^ _freeCoinsAmount;
          return hashCode;
        }
      }

      public bool Equals(FreeCoinsBinding other) {
        // Two bindings are equal when both Unity object fields are equal and the amounts match.
        return _clickForwarded.Equals(other._clickForwarded) && _freeCoinsContainer.Equals(other._freeCoinsContainer) &&
               _freeCoinsAmount == other._freeCoinsAmount;
      }

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is FreeCoinsBinding && Equals((FreeCoinsBinding) obj);
      }

      public static bool operator ==(FreeCoinsBinding left, FreeCoinsBinding right) {
        return left.Equals(right);
      }

      public static bool operator !=(FreeCoinsBinding left, FreeCoinsBinding right) {
        return !left.Equals(right);
      }
    }
  }
}
