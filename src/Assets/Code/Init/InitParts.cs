/*
 * Declares a delegate that builds a buy-coins dialog for a screen under a parent transform with a
 * purchase callback. Alongside it is an immutable pair of an in-app currency product and the
 * callback to run when buying it succeeds.
 */
using System;
using Assets.Code.Currency;
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using com.tinylabproductions.TLPGame.Purchases;
using UnityEngine;

namespace Assets.Code.Init.ScreensInitPart {
  public delegate BuyCoinsDialogBinding.Init BuyCoinsDialog(
    IScreen<ScreensEnum> screen, Transform parent, Action<VirtualCurrencyIAP> onPurchaseSuccess
  );
}

namespace Assets.Code.Init {
  public static class PurchasesInitPartFKRs {
    public readonly struct BuyingCoins {
      public readonly VirtualCurrencyIAP iap;
      public readonly Action<VirtualCurrencyIAP> onPurchaseSuccess;

      public BuyingCoins(VirtualCurrencyIAP iap, Action<VirtualCurrencyIAP> onPurchaseSuccess) {
        this.iap = iap;
        this.onPurchaseSuccess = onPurchaseSuccess;
      }
    }
  }
}
