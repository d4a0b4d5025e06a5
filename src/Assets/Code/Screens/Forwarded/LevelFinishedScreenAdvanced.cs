/*
 * A level-finished screen variant whose factory ignores most of the supplied services and builds
 * its Init from only the backing, the event stream and the ads future. The Init stores the
 * first-play flag in prepareForShowing. onEnter then uses that flag to choose between showButtons
 * and showInterstitialAndButtonsAndRateUs. Home clicks emit the shared home event instance.
 */
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Configuration.ConfigClasses;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.modules.module_sounds;
using com.tinylabproductions.TLPGame.AdNetworks;
using com.tinylabproductions.TLPGame.Analytics;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;

namespace Assets.Code.Screens.Forwarded {
  public class LevelFinishedScreenAdvanced : LevelFinishedScreenNormal {
    public override LevelFinishedScreenNormal.Init createScreen(
      IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig config, GameConfigCommon commonConfig,
      TLPAnalytics analytics, Option<GameCoinsModel> coinsModelOpt, Option<SoundInfo> watchAdToGetMoreCoinsSound,
      Future<TLPAds> adsF, CarMaterialFactory carMaterialFactory, Option<CurrencyModule> currencyModuleOpt
    ) => new Init(this, eventStream, adsF);

    public new class Init : LevelFinishedScreenNormal.Init {
      bool firstPlay;

      public Init(LevelFinishedScreenAdvanced backing, IObserver<ScreenEvent> eventStream, Future<TLPAds> adsF)
        : base(backing, eventStream, adsF) { }

      protected override ScreenEvent onHomeClicked => ScreenEventHomeClicked.instance;

      /// <summary>
      /// Must run before onEnter, because onEnter reads the flag stored here.
      /// </summary>
      public override void prepareForShowing(LevelId levelId, LevelCompletedNormalData data, bool firstPlayExperience) {
        firstPlay = firstPlayExperience;
        base.prepareForShowing(levelId, data, firstPlayExperience);
      }

      public override void onEnter() {
        base.onEnter();
        if (firstPlay) showButtons();
        else showInterstitialAndButtonsAndRateUs();
      }

      /// <summary>
      /// Example: 75.456 seconds gives 1:15, or 1:15.45 with hundredths, which are truncated.
      /// Minutes do not wrap at 60, so 3700 seconds gives 61:40.
      /// </summary>
      public static string timeFormat(float seconds, bool withHundredths) {
        var t = System.TimeSpan.FromSeconds(seconds);
        var minutesAndSeconds = $"{(int) t.TotalMinutes}:{t.Seconds:00}";
        return withHundredths ? $"{minutesAndSeconds}.{t.Milliseconds / 10:00}" : minutesAndSeconds;
      }
    }
  }
}
