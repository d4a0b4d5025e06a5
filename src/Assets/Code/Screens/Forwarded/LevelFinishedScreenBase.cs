/*
 * Turns a finished level into a results screen: the MonoBehaviour holds the win and lose button
 * sets and panels, and the nested Init adapts it to the screen system. The Init constructor routes
 * every button click into the shared event stream. prepareForShowingBase hides all buttons, shows
 * the win or loss panel and stores the result in state. showButtons must run afterwards: it
 * enables the buttons and scales the set matching that state in one after another, returning a
 * future that completes when the last one has landed.
 */
using System;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Configuration.ConfigClasses;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.enums;
using Assets.Code.Settings;
using Assets.Code.Utils;
using Assets.modules.screen_controller;
using com.tinylabproductions.TLPLib.Components.animations;
using CarMigration;
using com.tinylabproductions.TLPGame;
using com.tinylabproductions.TLPGame.Analytics;
using com.tinylabproductions.TLPGame.AdNetworks;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Logger;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Screens.Forwarded {
  using com.tinylabproductions.TLPLib.Reactive;
  public class LevelFinishedScreenBase : ScreenBehaviour {
    
    /// <summary>
    /// FormerlySerializedAs lets Unity load values stored under the listed names, so existing
    /// scenes keep these references.
    /// </summary>
    [SerializeField, FormerlySerializedAs("restart"), NotNull]
    protected UIClickForwarder restartOnWin;
    [SerializeField, FormerlySerializedAs("restart2"), NotNull] 
    protected UIClickForwarder restartOnLose;
    [SerializeField, FormerlySerializedAs("home"), NotNull]
    protected UIClickForwarder homeOnWin;
    [SerializeField, FormerlySerializedAs("home2"), NotNull]
    protected UIClickForwarder homeOnLose;
    [SerializeField, NotNull] protected UIClickForwarder next;
    /// <summary>
    /// These two panels are always toggled opposite to each other by prepareForShowingBase.
    /// </summary>
    [SerializeField, NotNull] GameObject wonGO, lostGO;
    

    public abstract class Init : DefaultScreen, ScreensBinding.IWorldBoundedScreen {
      readonly LevelFinishedScreenBase backing;
      protected Future<TLPAds> adsF;
      /// <summary>
      /// Written only by prepareForShowingBase and read by showButtons, so preparing must happen
      /// first or the default state (no next level) is used.
      /// </summary>
      State state;

      public override GameObject gameObject =>
        backing.optInvoke(a => a.gameObject);

      public override bool recordInHistory(IScreen<ScreensEnum> newScreen) => false;

      public void Dispose() {
      }

      public void diposeWorldBoundedScreen() {
      }

      /// <summary>
      /// These subjects only announce requests; whatever subscribes decides how to show the ad or
      /// the rating dialog.
      /// </summary>
      readonly Subject<Unit> _showInterstitial = new Subject<Unit>();
      public IObservable<Unit> showInterstitial { get { return _showInterstitial; } }

      readonly Subject<Unit> _showRateUs = new Subject<Unit>();
      public IObservable<Unit> showRateUs { get { return _showRateUs; } }
        
      protected readonly Subject<CarsSkinModel> _selectNewCar = new Subject<CarsSkinModel>();
      public IObservable<CarsSkinModel> selectNewCar { get { return _selectNewCar; } }
      
      public Option<IScreenWithCoinsView> asScreenWithCoinsView { get { return F.none_; } }

      public struct State {
        public readonly bool canPlayNextLevel;

        public State(bool canPlayNextLevel) {
          this.canPlayNextLevel = canPlayNextLevel;
        }
      }

      protected Init(
        LevelFinishedScreenBase backing, IObserver<ScreenEvent> eventStream,
        Future<TLPAds> adsF
      ) : 
        base(ScreensEnum.LevelFinished) {
        this.backing = backing;
        this.adsF = adsF;

        // Restarts on the R key, checked every frame, only while testing shortcuts are enabled;
        // otherwise the empty observable adds nothing to the merged restart stream.
        var restartOnEscapeF =
          TestingShortcuts.enabled ? Observable.everyFrame.filter(_ => Input.GetKeyDown(KeyCode.R)) : Observable<Unit>.empty;

        backing.restartOnWin.onClick.joinDiscard(backing.restartOnLose.onClick)
               .joinDiscard(restartOnEscapeF)
               .subscribe(backing.gameObject, _ => eventStream.push(ScreenEventRestartClicked.instance));
        backing.next.onClick.subscribe(backing.gameObject, _ => eventStream.push(ScreenEventNextLevelClicked.instance));
        // onHomeClicked is read inside the lambda on each click, not here, so the subclass's
        // abstract value is used even though this runs in the base constructor.
        backing.homeOnWin.onClick.join(backing.homeOnLose.onClick)
               .subscribe(backing.gameObject, _ => eventStream.push(onHomeClicked));
      }

      public void prepareForShowingBase(LevelCompletedNormalData data) {
        var commonData = data.commonData;

        // Buttons stay hidden until showButtons brings them in.
        setButtonsActive(false);
        var won = commonData.levelWon;
        backing.wonGO.SetActive(won);
        backing.lostGO.SetActive(!won);
        // The next level is allowed exactly when the level was won.
        state = new State(won);
      }

      protected Future<Unit> showButtons() => 
        activateButtons(state.canPlayNextLevel);

      /// <summary>
      /// The interstitial and rate-us requests go out before the buttons start animating in.
      /// </summary>
      protected Future<Unit> showInterstitialAndButtonsAndRateUs() {
        showInterstitialAd();
        showRateUsDialog();
        return showButtons();
      }

      protected void showInterstitialAd() => _showInterstitial.push(F.unit);

      protected void showRateUsDialog() => _showRateUs.push(F.unit);

      protected virtual void setButtonsActive(bool active) {
        backing.homeOnWin.gameObject.SetActive(active);
        backing.homeOnLose.gameObject.SetActive(active);
        backing.restartOnWin.gameObject.SetActive(active);
        backing.restartOnLose.gameObject.SetActive(active);
        backing.next.gameObject.SetActive(active);
      }

      /// <summary>
      /// Pulsing is switched off on the two buttons that pulse later, so it does not fight the
      /// scale-in tween; onRegularButtonsActivated turns it back on.
      /// </summary>
      Future<Unit> activateButtons(bool canPlayNextLevel) {
        setButtonsActive(true);

        setSinScaleActive(backing.next, false);
        setSinScaleActive(backing.restartOnLose, false);

        return onButtonsActivated(canPlayNextLevel);
      }

      Future<Unit> onRegularButtonsActivated(bool canPlayNextLevel) {
        // Every button is enabled by setButtonsActive, so the set that is not animated stays
        // invisible only because of this zero scale.
        backing.homeOnWin.transform.localScale = Vector3.zero;
        backing.homeOnLose.transform.localScale = Vector3.zero;
        backing.restartOnWin.transform.localScale = Vector3.zero;
        backing.restartOnLose.transform.localScale = Vector3.zero;
        backing.next.transform.localScale = Vector3.zero;

        // Each tween's completion starts the next: a win runs three 0.15 s steps (0.45 s), a loss
        // two (0.3 s), and the promise completes after the last one.
        return Future<Unit>.async(promise => {
          if (canPlayNextLevel)
            animateIn(backing.homeOnWin, () => animateIn(backing.restartOnWin, () => animateIn(backing.next, () => {
              setSinScaleActive(backing.next, true);
              promise.complete(F.unit);
            })));
          else animateIn(backing.homeOnLose, () => animateIn(backing.restartOnLose, () => {
            setSinScaleActive(backing.restartOnLose, true);
            promise.complete(F.unit);
          }));
        });
      }

      protected virtual Future<Unit> onButtonsActivated(bool canPlayNextLevel) => 
        onRegularButtonsActivated(canPlayNextLevel);

      protected abstract ScreenEvent onHomeClicked { get; }

      protected void animateIn(
        [NotNull] UIClickForwarder button,
        TweenCallback onComplete = null
      ) {
        // Grows from the zero scale set earlier to full size over 0.15 seconds.
        var tween = button.transform.DOScale(Vector3.one, 0.15f);
        if (onComplete != null) tween = tween.OnComplete(onComplete);
        tween.Play();
      }

      protected void setSinScaleActive([NotNull] UIClickForwarder button, bool enabled) {
        // GetComponentSafe yields an Option, so this loop runs once if the component exists and
        // not at all otherwise.
        foreach (var sinusoidScale in button.gameObject.GetComponentSafe<SinusoidScale>())
          sinusoidScale.enabled = enabled;
      }
    }
  }
}
