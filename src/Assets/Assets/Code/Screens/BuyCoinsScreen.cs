/*
 * Runs the buy-coins screen. The nested Init builds a dialog through a supplied factory, and
 * either a purchase or a free-coin collection starts a coin-transfer animation. When the animation
 * finishes, Init signals completion and pushes a back event that closes the screen. animateCoins
 * returns a nested future: the outer one completes once the box has scaled in, and the inner one
 * completes once the coins have counted down and the box has shrunk away. InitEphemeral forwards
 * to an Init, calls a callback on the first completed animation, and runs a supplied action when
 * it is disposed.
 */
using System;
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using com.tinylabproductions.TLPLib.Components.dispose;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Logger;
using com.tinylabproductions.TLPLib.Pools;
using UnityEngine;

namespace Assets.Code.Screens.Coins {
  using com.tinylabproductions.TLPLib.Reactive;
  public class BuyCoinsScreen : ScreenBehaviour {
    [SerializeField, NotNull] CoinTransferBinding coinTransferBinding;
    [NotNull, SerializeField] RectTransform spinningShine;

    public class Init : DefaultScreen, IDisposable, IScreenWithCoinsView, GameUsableScreen {
      readonly BuyCoinsScreen backing;
      private readonly Audio coinCollectSound;
      readonly Vector3 iconPosition;
      public IRxVal<bool> coinsViewEnabled => RxVal.cached(true);
      readonly IObservable<Unit> coinsAnimationCompleted;
      /// <summary>
      /// Set by animateCoins and cleared only after the final shrink tween, so a second call in
      /// between is refused.
      /// </summary>
      bool animationRunning;
      public void Dispose() { }
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.some((IScreenWithCoinsView)this);
      /// <summary>
      /// Starts empty, so onLeave can dispose it even when no animation has run.
      /// </summary>
      IDisposable sub = F.emptyDisposable;

      /// <param name="eventStream">Does not own.</param>
      public Init(
        BuyCoinsScreen backing,
        Assets.Code.Init.ScreensInitPart.BuyCoinsDialog createBuyCoinsDialog,
        Audio coinCollectSound,
        IObserver<ScreenEvent> eventStream, 
        GameCoinsModel gameCoins,
        Vector3 iconPosition,
        GameObjectPool<GameObject> coinPool,
        Sprite gameCoinSprite
      ) : base(ScreensEnum.BuyCoins) {
        
        void close() { eventStream.push(ScreenEventBackClicked.default_); }

        this.backing = backing;
        this.coinCollectSound = coinCollectSound;
        this.iconPosition = iconPosition;
        var _coinsAnimationCompleted = new Subject<Unit>();
        coinsAnimationCompleted = _coinsAnimationCompleted;

        // The outer future completes when the box has appeared. At that point the view count jumps
        // to the saved count. Completion is pushed and the screen closes only when the inner
        // future finishes, unless onLeave cancels it first through sub.
        void animateAndClose(int amount) =>
          animateCoins(amount, coinPool)
            .onComplete(f => {
              gameCoins.viewCoins = gameCoins.savedCoins;
              sub = f.onCompleteCancellable(_ => {
                _coinsAnimationCompleted.push(F.unit);
                close();
              });
            });
        
        var initData = createBuyCoinsDialog(
          this, backing.transform, 
          iap => animateAndClose(iap.totalAmount)
        );
        // The animated amount is the difference not yet shown: with 150 saved and 100 viewed, the
        // animation counts 50.
        initData.freeCoinsCollected.subscribe(
          backing.gameObject, _ => animateAndClose(gameCoins.savedCoins - gameCoins.viewCoins)
        );

        foreach (var closeButton in initData.closeButtonClick) {
          closeButton.subscribe(backing.gameObject, _ => close());
        }

        // Moving the binding to the last sibling draws it above the dialog content.
        backing.coinTransferBinding.transform.SetAsLastSibling();
        backing.coinTransferBinding.coinImage.sprite = gameCoinSprite;
      }

      public override void onEnter() {
        base.onEnter();
        // Hidden until animateCoins activates it.
        backing.coinTransferBinding.gameObject.SetActive(false);
      }

      public override void onLeave() {
        // Cancels a pending completion, so a screen that has already left does not push another
        // back event.
        sub.Dispose();
        base.onLeave();
      }

      private Future<Future<Unit>> animateCoins(int amount, GameObjectPool<GameObject> coinPool) {
        if (animationRunning) {
          Log.d.error($"{nameof(BuyCoinsScreen)}#{nameof(animateCoins)}: Can't run two animations at once!");
          // Both stages are already complete, so the caller's chain still runs without a second
          // animation.
          return Future.successful(Future.successful(F.unit));
        }
        
        animationRunning = true;
        backing.coinTransferBinding.gameObject.SetActive(true);
        
        // Starts at the amount and is tweened to 0. Each change rewrites the label, so 50 counts
        // down to 0 over two seconds while 15 coins fly toward iconPosition.
        var currencyCurrent = RxRef.a(amount);
        var textUpdateSub = currencyCurrent.subscribe(
          NoOpDisposableTracker.instance, v => backing.coinTransferBinding.amount.text = v.ToString()
        );

        return Future<Future<Unit>>.async(boxOpened => {
          // From() makes the box grow from 0.11 of its scale to its current scale over 0.75
          // seconds.
          backing.coinTransferBinding.transform.DOScale(Vector3.one * 0.11f, 0.75f).From().OnComplete(() => {
            boxOpened.complete(Future<Unit>.async(boxClosed => {
              var duration = 2.seconds();
              CoinTransferAnimation.spawnNewCoins(
                15, duration, coinCollectSound.some(), backing.transform, coinPool, () => iconPosition
              );
              var transferAnimationF = Future.fromCoroutine(GameCoinsView.tweenCoins(currencyCurrent, 0, duration));
              // Turns the shine one degree per frame; returning false stops the loop once the
              // transfer completes.
              ASync.EveryFrame(() => {
                backing.spinningShine.Rotate(0, 0, 1);
                return !transferAnimationF.isCompleted;
              });
              transferAnimationF.onComplete(_ => {
                textUpdateSub.unsubscribe();
                
                backing.coinTransferBinding.transform.DOScale(Vector3.zero, 0.25f).OnComplete(() => {
                  // Resets the scale after shrinking to zero, so the next From() tween ends at
                  // full size.
                  backing.coinTransferBinding.transform.localScale = Vector3.one;
                  animationRunning = false;
                  boxClosed.complete(F.unit);
                });
              });
            }));
          });
        });
      }

      public override GameObject gameObject => backing.gameObject;

      public class InitEphemeral : ForwardedScreen<Init>, IDisposable, GameUsableScreen {
        private readonly Action runOnDispose;

        public Option<IScreenWithCoinsView> asScreenWithCoinsView => backing.asScreenWithCoinsView;

        public InitEphemeral(Init backing, Action runOnDispose, Action afterPurchase) : base(backing) {
          this.runOnDispose = runOnDispose;
          // The callback fires at most once and is tied to the lifetime of the backing game
          // object.
          backing.coinsAnimationCompleted.subscribeForOneEvent(
            backing.gameObject.asDisposableTracker(), _ => afterPurchase()
          );
        }

        public void Dispose() => runOnDispose();
      }
    }
  }
}
