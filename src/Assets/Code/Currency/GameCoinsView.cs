/*
 * Shows a coin count in the UI and animates the displayed number toward each new value. Init wires
 * a view: it sets the coin sprite, shows or hides the plus icon together with the buy button's
 * click forwarder, and seeds the displayed count. Each value from viewCoins starts a tweenCoins
 * coroutine that writes interpolated numbers into currentCoinsDisplayed, and a subscription copies
 * each of those into the text. Subscriptions are tied to the view's game object.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.binding.Unity;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Components.dispose;

namespace Assets.Code.Currency {
  using com.tinylabproductions.TLPLib.Concurrent;
  using com.tinylabproductions.TLPLib.Reactive;
  public class GameCoinsView : MonoBehaviour {
    [SerializeField, NotNull] private Image gameCoinImage;
    [SerializeField, NotNull] private Text currencyText;
    
    
    [SerializeField, NotNull] private UIClickForwarder buyCoins;
    [SerializeField, NotNull] private GameObject plusIcon;

    public class Init {
      private readonly GameCoinsView backing;
      public Vector3 iconPosition => backing.gameCoinImage.transform.position;
      public IObservable<Unit> onBuyCoinsClicked => backing.buyCoins.onClick;
      public void setActive(bool active) => backing.gameObject.SetActive(active);

      /// <summary>
      /// Holds the number currently on screen, which can lag behind viewCoins while a tween runs.
      /// </summary>
      private readonly RxRef<int> currentCoinsDisplayed = new RxRef<int>(initValue: 0);
      
      public Init(
        GameCoinsView backing, IRxVal<int> viewCoins, IRxVal<bool> showPlusIcon, Sprite gameCoinSprite
      ) {
        this.backing = backing;

        backing.gameCoinImage.sprite = gameCoinSprite;
        
        showPlusIcon.subscribe(backing.gameObject, i => {
          backing.plusIcon.SetActive(i);
          // The click forwarder component is turned off whenever the plus icon is hidden, and back
          // on when it is shown.
          backing.buyCoins.enabled = i;
        });

        // tweenCoins starts from this value, so the first tween runs from the current amount
        // rather than from 0.
        currentCoinsDisplayed.value = viewCoins.value;
        
        currentCoinsDisplayed.subscribe(backing.gameObject, val => backing.currencyText.text = val.ToString());
        viewCoins.bind(
          backing.gameObject.asDisposableTracker(), 
          (Fn<int, Coroutine>) (targetAmount => tweenCoins(currentCoinsDisplayed, targetAmount, 2.seconds()))
        );
      }
    }
    
    
    /// <summary>
    /// The start amount is captured once, so progress is measured from where the display stood at
    /// the call. Mathf.Lerp clamps progress at 1, so the target is always reached and the next
    /// frame returns false to stop. For example, going from 10 to 30 over 2s shows 20 after 1s,
    /// truncated by the int cast.
    /// </summary>
    public static Coroutine tweenCoins(Ref<int> currentCoinsDisplayed, int targetAmount, Duration duration) {
      int coinAmountStart = currentCoinsDisplayed.value;
      float durationS = duration.seconds;
      float animationProgress = 0;

      return ASync.EveryFrame(() => {
        if (currentCoinsDisplayed.value == targetAmount) return false;
        
        animationProgress += Time.deltaTime/durationS;
        currentCoinsDisplayed.value = (int)Mathf.Lerp(coinAmountStart, targetAmount, animationProgress);
        return true;
      });
    }
  }
}
