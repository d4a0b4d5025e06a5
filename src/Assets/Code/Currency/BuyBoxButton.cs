/*
 * Drives the visuals of a box-purchase button from reactive state. Init wraps the component,
 * exposes its transform, click stream and disposal tracker, and listens to an active flag together
 * with the coin and free-box counts. On each combined value it shows or hides the button, switches
 * between the colored and gray box, and plays or pauses the matching animations.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.tinylabproductions.TLPLib.Components.dispose;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;

namespace Assets.Code.Currency {
  using com.tinylabproductions.TLPLib.Reactive;
  public class BuyBoxButton : MonoBehaviour {
    [UnityEngine.SerializeField, NotNull] DOTweenAnimation grayBoxRotateAnimation;
    [UnityEngine.SerializeField, NotNull] DOTweenAnimation[] enabledBoxAnimations;
    [UnityEngine.SerializeField, NotNull] ParticleSystem glitter;
    [UnityEngine.SerializeField, NotNull] GameObject colorBox;
    [UnityEngine.SerializeField, NotNull] GameObject grayBox;
    [UnityEngine.SerializeField, NotNull] Text freeText;

    BuyBoxButton() {}

    /// <summary>
    /// Callers set isActive to show or hide the button; the handler below then refreshes every
    /// visual.
    /// </summary>
    public class Init {
      public readonly Transform transform;
      public readonly IObservable<Unit> uiClick;
      /// <summary>
      /// Starts false, so the button stays hidden until a caller sets it true.
      /// </summary>
      public readonly IRxRef<bool> isActive = RxRef.a(false);
      public readonly IDisposableTracker tracker;

      public Init(BuyBoxButton backing, IRxVal<int> coins, int lotteryBoxPrice, IRxVal<int> freeBoxes) {
        transform = backing.transform;
        uiClick = backing.gameObject.uiClick();
        tracker = backing.gameObject.asDisposableTracker();
        // Combines the three values into one tuple so the handler sees the latest flag, coins and
        // free boxes together; the subscription is registered against the button's game object.
        isActive
        .zip(coins, freeBoxes, F.t)
        .subscribe(backing.gameObject, tpl => {
          var (active, coin, free) = tpl;
          var isFreebox = free > 0;
          // Buying needs strictly more coins than the price, or any free box: at price 100 with no
          // free boxes, 100 coins gives false and 101 gives true.
          var isActiveBuy = (coin > lotteryBoxPrice || isFreebox);
          
          backing.gameObject.SetActive(active);
          
          // The gray box rotates only while the button is shown but the box cannot be bought.
          if (active && !isActiveBuy) backing.grayBoxRotateAnimation.DOPlay();
          else backing.grayBoxRotateAnimation.DOPause();
          
          foreach (var anim in backing.enabledBoxAnimations) {
            // Restarts the highlight animations from the beginning on every emission that is
            // active and buyable.
            if (active && isActiveBuy) anim.DORestart();
            else anim.DOPause();
          }
          
          backing.freeText.gameObject.SetActive(isFreebox);
          backing.glitter.gameObject.SetActive(isActiveBuy);
          backing.colorBox.SetActive(isActiveBuy);
          backing.grayBox.SetActive(!isActiveBuy);
        });
      }
    }
  }
}
