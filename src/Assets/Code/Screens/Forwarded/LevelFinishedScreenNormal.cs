/*
 * Extends the results screen with a first-play mode that replaces the regular buttons with one
 * continue button. prepareForShowing stores the first-play flag before running the base
 * preparation, because the overridden setButtonsActive and onButtonsActivated read it. In
 * first-play mode only the continue button matching the result scales in and then pulses;
 * otherwise the base win or lose sequence runs. Clicks on either continue button push the same
 * event.
 */
using System;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Configuration.ConfigClasses;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Settings;
using Assets.Code.Utils;
using Assets.modules.screen_controller;
using Assets.modules.module_sounds;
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
  /// <summary>
  /// Concrete subclasses supply createScreen to build their own Init from the game's models,
  /// config, ads and analytics.
  /// </summary>
  public abstract class LevelFinishedScreenNormal : LevelFinishedScreenBase {
    [SerializeField, NotNull] protected UIClickForwarder continueOnWin;
    [SerializeField, NotNull] protected UIClickForwarder continueOnLose;

    public abstract Init createScreen(
      IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig config, GameConfigCommon commonConfig, TLPAnalytics analytics,
      Option<GameCoinsModel> coinsModelOpt, Option<SoundInfo> watchAdToGetMoreCoinsSound, Future<TLPAds> adsF, CarMaterialFactory carMaterialFactory,
      Option<CurrencyModule> currencyModuleOpt
    );

    public abstract new class Init : LevelFinishedScreenBase.Init {
      readonly LevelFinishedScreenNormal backing;

      /// <summary>
      /// Must be set before prepareForShowingBase, which calls setButtonsActive and depends on this
      /// flag.
      /// </summary>
      bool firstPlayExperience;

      protected Init(LevelFinishedScreenNormal backing, IObserver<ScreenEvent> eventStream, Future<TLPAds> adsF) : base(backing, eventStream, adsF) {
        this.backing = backing;
        backing.continueOnWin.onClick.join(backing.continueOnLose.onClick).subscribe(
          backing.gameObject, _ => eventStream.push(ScreenEventContinueClicked.instance)
        );
      }

      public virtual void prepareForShowing(LevelId levelId, LevelCompletedNormalData data, bool firstPlayExperience) {
        this.firstPlayExperience = firstPlayExperience;
        prepareForShowingBase(data);
      }

      protected override void setButtonsActive(bool active) {
        // With active true and first play true, all regular buttons are off and both continue
        // buttons are on; with active false, everything is hidden regardless of the flag.
        var normalState = active && !firstPlayExperience;
        base.setButtonsActive(normalState);

        var state = active && firstPlayExperience;
        backing.continueOnWin.gameObject.SetActive(state);
        backing.continueOnLose.gameObject.SetActive(state);
      }

      /// <summary>
      /// Both continue buttons are enabled but scaled to zero, so only the one for the result (won
      /// true gives continueOnWin) becomes visible.
      /// </summary>
      Future<Unit> onFirstPlayExperienceButtonsActivated(bool won) {
        backing.continueOnWin.transform.localScale = Vector3.zero;
        backing.continueOnLose.transform.localScale = Vector3.zero;

        var button = won ? backing.continueOnWin : backing.continueOnLose;
        return Future<Unit>.async(promise => animateIn(button, () => {
          setSinScaleActive(button, true);
          promise.complete(F.unit);
        }));
      }

      /// <summary>
      /// The value arriving here is state.canPlayNextLevel, which equals whether the level was won.
      /// </summary>
      protected override Future<Unit> onButtonsActivated(bool won) =>
        firstPlayExperience ? onFirstPlayExperienceButtonsActivated(won) : base.onButtonsActivated(won);
    }
  }
}
