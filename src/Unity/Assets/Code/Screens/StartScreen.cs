/*
 * Builds the start screen from a Unity component that holds serialized UI references and a nested
 * Init class that wires them up when it is constructed. The constructor binds two reactive flags
 * to the cross-promo button, its banner and the game slots. It maps the delayed promo config
 * future into cloned game-place buttons, and it places an optional logo and creates an optional
 * mini-games button. Each onEnter starts config loading, plays entrance animations on the first
 * entry only, and starts a coroutine that waits for the promo games and their logo textures before
 * fading in the banner and showing the buttons. disable stops that coroutine and hides the game
 * places.
 */
namespace Assets.Code.Screens {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.Immutable;
  using System.Linq;
  using Ads.GreedyGame;
  using AdvancedInspector;
  using com.tinylabproductions.TLPGame.Analytics;
  using com.tinylabproductions.TLPGame.Configuration;
  using com.tinylabproductions.TLPGame.Init;
  using com.tinylabproductions.TLPLib.Components;
  using com.tinylabproductions.TLPLib.Concurrent;
  using com.tinylabproductions.TLPLib.Data;
  using com.tinylabproductions.TLPLib.Data.typeclasses;
  using com.tinylabproductions.TLPLib.Extensions;
  using com.tinylabproductions.TLPLib.Functional;
  using com.tinylabproductions.TLPLib.Reactive;
  using DG.Tweening;
  using enums;
  using Events;
  using Init;
  using JetBrains.Annotations;
  using MoreGames;
  using UI;
  using UnityEngine;
  using UnityEngine.Serialization;
  using UnityEngine.UI;

  public class StartScreen : ScreenBehaviour {
    /// <summary>
    /// Opens the URL through Unity and then reports an AE_LinkClicked analytics event that carries
    /// the same URL.
    /// </summary>
    public static void openUrl(string url, TLPAnalytics analytics) {
      Application.OpenURL(url);
      analytics.report(new AE_LinkClicked(url));
    }
    
    [FormerlySerializedAs("start")]
    [NotNull, SerializeField] UIClickForwarder _start;
    [FormerlySerializedAs("startImage")]
    [SerializeField, NotNull] Image _startImage;
    [SerializeField, NotNull, Help("This transforms position will be set to position set in LogoUIBinding")] RectTransform _startButtonOffsetTransform;
    [SerializeField, NotNull] UIClickForwarder tlpXPromo;
    [SerializeField, NotNull] RectTransform _settings;
    [SerializeField, NotNull] RectTransform promoGamePlacesParent;
    [SerializeField, NotNull, Help("Where the mini games button will be instantiated if mini games are available.")] RectTransform _miniGamesInstantiateTransform;
    [SerializeField, NotNull, Help("Where the mini games button will be instantiated if mini games are available.")] RectTransform _miniGamesInstantiateTransformLarge;
    [SerializeField, NotNull] List<Transform> promoGamePlaces;
    [NotNull, SerializeField] MoreGames.GamePlaceBinding xpromoGamePrefabBinding;
    [NotNull, SerializeField] Image _xpromoBackgroundBanner;
    [SerializeField, NotNull] Text title;

    StartScreen() {}

    public class Init : DefaultScreen, IDisposable, GameUsableScreen {
      /// <summary>
      /// Receives the small and large containers and returns the transform that runAnimations drops
      /// in on the first entry.
      /// </summary>
      public delegate RectTransform CreateMiniGameButton(RectTransform smallButtonContainer, RectTransform largeButtonContainer);
      readonly StartScreen backing;
      readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> tlpXPromoConfig;
      readonly Future<ImmutableList<MoreGames.GamePlaceBinding.Init>> xPromoGames;
      /// <summary>
      /// Stays None unless a GreedyGame promotion logo or a logo prefab was supplied to the
      /// constructor.
      /// </summary>
      readonly Option<LogoUIBinding> logoUIOpt = Option<LogoUIBinding>.None;
      /// <summary>
      /// Banner alpha captured at construction, because runXPromoAnimation sets the alpha to 0 and
      /// later fades back to this value.
      /// </summary>
      readonly float originalXpromoBackFade;
      readonly Option<RectTransform> miniGamesButtonContainer;
      /// <summary>
      /// Set through setTLPXPromoVisible; the cross-promo button is shown only when this flag and
      /// showExternalLinks are both true.
      /// </summary>
      readonly IRxRef<bool> activeXPromoButton = RxRef.a(false);
      /// <summary>
      /// Reset to false at the start of each promo animation and set to true only once there are
      /// games to show.
      /// </summary>
      readonly IRxRef<bool> activeXPromoSidebar = RxRef.a(false);

      /// <summary>
      /// Read before it is cleared in onEnter, so only the first entry plays the drop-in animations
      /// and uses the 1.5 s promo delay.
      /// </summary>
      bool firstEnable = true;
      com.tinylabproductions.TLPLib.Concurrent.Coroutine xPromoAnimCoroutine;

      public Option<IScreenWithCoinsView> asScreenWithCoinsView {
        get { return F.none_; }
      }

      public override bool backButtonEnabled { get { return false; } }

      public override GameObject gameObject {
        get { return backing.gameObject; }
      }

      public UIClickForwarder start {
        get { return backing._start; }
      }

      public RectTransform settings {
        get { return backing._settings; }
      }

      public Init(
        StartScreen backing, IDelayedInitSubsystem<TLPXPromoStatefulConfig> tlpXPromoConfig,
        Option<LogoUIBinding> logoUiPrefab, Sprite playIcon, com.tinylabproductions.TLPLib.Reactive.IObserver<ScreenEvent> eventStream,
        Option<GreedyGamePromotion.Init> ggPromotion, Option<CreateMiniGameButton> createMiniGamesButtonFn,
        UnlockedFeatures unlockedFeatures)
      : base(ScreensEnum.Start) {
        this.backing = backing;
        this.tlpXPromoConfig = tlpXPromoConfig;

        originalXpromoBackFade = this.backing._xpromoBackgroundBanner.color.a;
        // For example, setTLPXPromoVisible(true) with showExternalLinks false still keeps the
        // button hidden.
        var xPromoActive = this.activeXPromoButton
          .map(active => active && unlockedFeatures.showExternalLinks);
        xPromoActive.subscribe(this.backing.gameObject, enabled => {
          this.backing.tlpXPromo.gameObject.SetActive(enabled);
        });
        // The banner and the slot parent need both the button condition and the sidebar flag, so
        // they stay hidden while the coroutine waits.
        xPromoActive.zip(activeXPromoSidebar, F.and2).subscribe(
          this.backing.gameObject, 
          isEnabled => {
            this.backing._xpromoBackgroundBanner.gameObject.SetActive(isEnabled);
            this.backing.promoGamePlacesParent.gameObject.SetActive(isEnabled);
          }
        );

        // Runs only when the config future completes; until then xPromoGames has no value.
        xPromoGames = tlpXPromoConfig.future.map(tlpXPromoCfg => {
          var bannerCfg = tlpXPromoCfg.shared;
          var gamePlaces = ImmutableList.CreateBuilder<MoreGames.GamePlaceBinding.Init>();
          // Installed apps are skipped, and the remaining apps fill the slots in order.
          var buttonSettings = tlpXPromoCfg.apps.Where(a => !a.isInstalled).ToImmutableArray();
          // One pointer flag is created for all the buttons and passed to each of them.
          IRxVal<bool> isPointerWithin = RxVal.cached(false);

          // Bounded by both counts: 4 slots and 2 uninstalled apps give 2 buttons and leave 2
          // slots empty.
          for (int i = 0; i < backing.promoGamePlaces.Count && i < buttonSettings.Length; i++) {
            var gamePlaceButton = buttonSettings[i];
            var gamePlaceTransform = backing.promoGamePlaces[i];
            // Prepare UI
            var gamePlace = backing.xpromoGamePrefabBinding.clone(parent: gamePlaceTransform);

            // Starts a request to each tracking icon URL; the response is not read.
            foreach (var urlOpt in gamePlaceButton.gridButtonSettings.trackingIconView) {
              var _ = new WWW((string) urlOpt);
            }

            var xPromoGame = MoreGames.TLPMoreGamesScreen.InitBase.prepareButton(
              bannerCfg, gamePlaceButton, gamePlace, isPointerWithin
            );

            // A click pushes an event carrying this app's settings and its logo texture future.
            xPromoGame.onClick.subscribe(
              backing.gameObject, _ => eventStream.push(new ScreenEventMoreGamesClicked(this,
                new ScreenEventMoreGamesClicked.XPromoGameData(gamePlaceButton, xPromoGame.gameLogo.textureFtr)
              ))
            );
            // Kept hidden until runXPromoAnimation shows it after its logo texture has loaded.
            xPromoGame.gameObject.SetActive(false);

            gamePlaces.Add(xPromoGame);
          }

          return gamePlaces.ToImmutable();
        });

        backing._startImage.sprite = playIcon;
        // The Option `|` falls back, so the GreedyGame logo wins over logoUiPrefab and at most one
        // logo is instantiated.
        foreach (var logoPrefab in
          ggPromotion.map(_ => _.logo)
          | logoUiPrefab
        ) {
          var logo = Instantiate(logoPrefab);
          // worldPositionStays false keeps the prefab's local layout under the screen.
          logo.transform.SetParent(backing.transform, false);
          // Moves the start button to the offset stored on the chosen logo prefab.
          backing._startButtonOffsetTransform.transform.localPosition = logoPrefab.playButtonOffset;
          logoUIOpt = logo.some();
        }

        backing.tlpXPromo.onClick.subscribe(
          backing.gameObject,
          _ => eventStream.push(new ScreenEventMoreGamesClicked(this, Option<ScreenEventMoreGamesClicked.XPromoGameData>.None))
        );

        // None when no factory is given, and runAnimations then skips it.
        miniGamesButtonContainer = createMiniGamesButtonFn.map(
          create => create(backing._miniGamesInstantiateTransform, backing._miniGamesInstantiateTransformLarge)
        );
      }

      public void Dispose() {
      }

      public override void onEnter() {
        base.onEnter();
        // Starts loading the config that the xPromoGames future depends on.
        tlpXPromoConfig.tryInit();
        backing.title.gameObject.SetActive(false);
        if (firstEnable) runAnimations();
        // The first entry waits up to 1.5 s before the banner appears, while later entries show it
        // as soon as the images are ready.
        xPromoAnimCoroutine = new UnityCoroutine(
          backing, runXPromoAnimation(firstEnable ? 1.5f.seconds() : Duration.zero)
        );
        firstEnable = false;
      }

      public override void disable() {
        xPromoAnimCoroutine.stop();
        // If the config future has not completed yet, there are no game places to hide.
        foreach (var xp in xPromoGames.value) xp.ForEach(gamePlace => gamePlace.gameObject.SetActive(false));
        base.disable();
      }

      public void setTLPXPromoVisible(bool visible) {
        activeXPromoButton.value = visible;
      }

      static DG.Tweening.Sequence scaleAnimationSequence(Transform transformToAnimate) {
        // Starts flat at zero height, grows to height 1.1 in 0.15 s, widens to 1.1 in 0.3 s, then
        // settles at 1 in 0.15 s, for 0.6 s in total.
        transformToAnimate.localScale = new Vector3(0.8f, 0, 1);
        var initialScale = transformToAnimate.DOScale(new Vector3(0.8f, 1.1f, 1), 0.15f);
        var overScale = transformToAnimate.DOScale(new Vector3(1.1f, 1.1f, 1), 0.3f);
        var originalScale = transformToAnimate.DOScale(new Vector3(1, 1, 1), 0.15f);
        return DOTween.Sequence().Append(initialScale).Append(overScale).Append(originalScale);
      }

      void runAnimations() {
        foreach (var logo in logoUIOpt) {
          runAnimation(logo.transform, 0.2f);
        }
        runAnimation(backing._startImage.transform, 0.5f);
        foreach (RectTransform buttonContainer in miniGamesButtonContainer) {
          runAnimation(buttonContainer, .5f);
        }
      }

      IEnumerator runXPromoAnimation(Duration delay) {
        // The start time is taken before the wait, so time spent loading counts toward the delay.
        activeXPromoSidebar.value = false;
        var start = Time.time;
        yield return this.xPromoGames.coroutineWait();

        // The wait above ends only after the future has completed, so the value is present here.
        var xPromoGames = this.xPromoGames.value.get;
        var xPromoGameLogos = xPromoGames.Select(gamePlace => gamePlace.gameLogo).ToImmutableList();
        // Runs only while the button is active and at least one game place exists; otherwise the
        // sidebar stays hidden.
        if (backing.tlpXPromo.gameObject.activeSelf && xPromoGameLogos.nonEmpty()) {
          backing._xpromoBackgroundBanner.color = backing._xpromoBackgroundBanner.color.withAlpha(0);
          activeXPromoSidebar.value = true;

          // Waits for whichever logo texture finishes first, not for all of them.
          var firstFinishedImage = Future.firstOf(xPromoGameLogos.Select(gameLogo => gameLogo.textureFtr));
          yield return firstFinishedImage.coroutineWait();
          var elapsedPromoAnim = (Time.time - start).seconds();
          // With a 1.5 s delay and 0.4 s elapsed it waits 1.1 s; when more time has elapsed than
          // the delay, the wait is clamped to zero.
          var timeToWait = (delay - elapsedPromoAnim).max(Duration.zero, Duration.comparable);
          yield return new WaitForSeconds(timeToWait.seconds);
          var anim = backing._xpromoBackgroundBanner.DOFade(originalXpromoBackFade, 0.5f);
          anim.Play();
          yield return anim.WaitForCompletion();

          // Each game appears with its scale animation when its own texture completes, which may
          // be after the title is shown.
          foreach (var xPromoGame in xPromoGames) {
            xPromoGame.gameLogo.textureFtr.onComplete(_ => {
              xPromoGame.gameObject.SetActive(true);
              scaleAnimationSequence(xPromoGame.transform).Play();
            });
          }

          // The title, hidden in onEnter, is shown only after the banner fade finishes.
          backing.title.gameObject.SetActive(true);
          scaleAnimationSequence(backing.title.transform).Play();
        }
      }

      static void runAnimation(Transform t, float delay) {
        // From() makes the transform start 1000 units below and bounce back up to its current
        // position; the delay staggers the logo (0.2 s) ahead of the other elements (0.5 s).
        t.DOLocalMoveY(-1000, 1f).From().SetDelay(delay).SetEase(Ease.OutBounce);
      }
    }
  }
}
