// Stand-in for TLPGame's billing: IAP definitions (ids, prices, listings) and an in-app billing that answers every
// purchase unpaid, unless a test itself approved that purchase with approveNextPurchase.
using System;
using System.Collections.Generic;
using com.tinylabproductions.TLPGame.Purchases;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;

namespace com.tinylabproductions.TLPGame.Purchases {
  public enum StoreKind { GooglePlay }

  public readonly struct Price {
    public readonly int cents;
    public Price(int cents) { this.cents = cents; }
  }

  [Serializable]
  public abstract class IAPDefinition {
    [SerializeField] string _uniqueId;
    [SerializeField] int _priceCents;

    protected IAPDefinition() { }
    protected IAPDefinition(string uniqueId, int priceCents) {
      _uniqueId = uniqueId;
      _priceCents = priceCents;
    }

    public string uniqueId => _uniqueId;
    public Price price(StoreKind store) => new Price(_priceCents);
    public override string ToString() => $"{GetType().Name}({_uniqueId}, {_priceCents}c)";
  }

  [Serializable]
  public sealed class Listing {
    public string title;
    public Listing(string title) { this.title = title; }
  }

  [Serializable]
  public sealed class PermanentIAP : IAPDefinition {
    [SerializeField] Listing _defaultLanguageListing;

    public PermanentIAP(string uniqueId, int priceCents, string title) : base(uniqueId, priceCents) {
      _defaultLanguageListing = new Listing(title);
    }

    public Listing defaultLanguageListing => _defaultLanguageListing;

    public void onValidate() {
      if (string.IsNullOrEmpty(uniqueId)) Debug.LogError($"{nameof(PermanentIAP)} has no unique id!");
      if (string.IsNullOrEmpty(_defaultLanguageListing?.title)) Debug.LogError($"{this} has no title!");
    }
  }

  [Serializable]
  public sealed class VirtualCurrencyIAP : IAPDefinition {
    [SerializeField] int _amount, _extraAmount;
    [SerializeField] bool _onPurchaseDisablesAds;

    public VirtualCurrencyIAP(
      string uniqueId, int priceCents, int amount, int extraAmount = 0, bool onPurchaseDisablesAds = false
    ) : base(uniqueId, priceCents) {
      _amount = amount;
      _extraAmount = extraAmount;
      _onPurchaseDisablesAds = onPurchaseDisablesAds;
    }

    public int amount => _amount;
    public int extraAmount => _extraAmount;
    public int totalAmount => _amount + _extraAmount;
    public bool onPurchaseDisablesAds => _onPurchaseDisablesAds;
  }
}

namespace com.tinylabproductions.TLPGame.tlpiab {
  public enum PurchaseResult { Unpaid, Paid }

  public sealed class StoreInfo {
    public readonly StoreKind storeKind;
    public StoreInfo(StoreKind storeKind) { this.storeKind = storeKind; }
  }

  public sealed class StorePrice {
    public readonly string displayPrice;
    public StorePrice(Price price) { displayPrice = $"${price.cents / 100}.{price.cents % 100:00}"; }
  }

  public sealed class IAPState {
    public readonly Future<StorePrice> storePrice;
    public IAPState(Future<StorePrice> storePrice) { this.storePrice = storePrice; }
  }

  public interface ITLPIAB {
    Future<Option<ITLPSupportedIAB>> billingSupported { get; }
  }

  public interface ITLPSupportedIAB {
    StoreInfo store { get; }
    IAPState getState(IAPDefinition iap);
    void trackStoreView();
  }

  public sealed class TLPIAB : ITLPIAB, ITLPSupportedIAB {
    readonly List<string> approved = new List<string>();
    public Future<Option<ITLPSupportedIAB>> billingSupported { get; }
    public StoreInfo store { get; }

    public TLPIAB(StoreKind storeKind = StoreKind.GooglePlay) {
      store = new StoreInfo(storeKind);
      billingSupported = Future.successful(F.some<ITLPSupportedIAB>(this));
    }

    public IAPState getState(IAPDefinition iap) =>
      new IAPState(Future.successful(new StorePrice(iap.price(store.storeKind))));

    public void trackStoreView() { }

    public Future<PurchaseResult> purchase(IAPDefinition iap) =>
      Future.successful(approved.Remove(iap.uniqueId) ? PurchaseResult.Paid : PurchaseResult.Unpaid);

    public void approveNextPurchase(IAPDefinition iap) => approved.Add(iap.uniqueId);
  }
}
