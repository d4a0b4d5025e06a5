/*
 * Adds two overlay panels to the level select screen: a level info panel that must be passed
 * through before a level starts, and a gas refill panel. Init wires the UI clicks. A level button
 * opens the info panel only when the world allows that level. The info panel's play button hides
 * the panels and pushes the remembered level to levelStart. The refill buttons send refill events
 * into the screen event stream. Each subscription and the scrolling helper go into one tracker,
 * which Dispose releases, and each show method hides both panels first, so at most one panel is
 * open.
 */
using AdvancedInspector;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Events;
using Assets.Code.UI;
using Assets.modules.screen_controller;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using static com.tinylabproductions.TLPLib.Extensions.UIExts;
using static com.tinylabproductions.TLPLib.Reactive.ObservableOps;

namespace Assets.Code.Screens.Forwarded {
  [AdvancedInspector]
  public class LevelSelectScreenAdvanced : LevelSelectScreen {
    [SerializeField, NotNull] private LevelInfoPanelBinding levelInfoPanel;
    [SerializeField, NotNull] private GasRefillPanelBinding gasRefillPanel;
    [SerializeField, NotNull] private GameObject refillButton;
    [SerializeField, NotNull] private ControllerScrollingGameObject controllerScrolling;

    public override LevelSelectScreen.Init createScreen(
      IObserver<ScreenEvent> eventStream, WorldModel world, Camera canvasCamera,
      IRxVal<ScreenPosition> mouse
    ) => new Init(this, eventStream, world, canvasCamera, mouse);

    public new class Init : LevelSelectScreen.Init {
      readonly LevelSelectScreenAdvanced backing;

      // Backing references
      private LevelInfoPanelBinding levelInfoPanel => backing.levelInfoPanel;
      private GasRefillPanelBinding gasRefillPanel => backing.gasRefillPanel;

      readonly WorldModel world;

      // Local state
      readonly Subject<LevelId> advancedPlayClick = new Subject<LevelId>();
      /// <summary>
      /// Written only by showLevelInfoPanel; the play button pushes whatever this holds, which is
      /// the last level whose info panel was shown.
      /// </summary>
      LevelId selectedLevelId;

      /// <summary>
      /// Replaces the base start stream, so a level starts only from the info panel's play button
      /// and never straight from a level button click.
      /// </summary>
      public override Observable<LevelId> levelStart => advancedPlayClick;

      readonly DisposableTracker tracker = new DisposableTracker();

      readonly ControllerScrollingGameObject.Init controllerScrolling;

      public override void Dispose() {
        base.Dispose();
        tracker.Dispose();
      }

      public Init(
        LevelSelectScreenAdvanced backing, IObserver<ScreenEvent> eventStream, WorldModel world,
        Camera canvasCamera, IRxVal<ScreenPosition> mouse
      ) : base(backing) {
        this.backing = backing;
        this.world = world;

        controllerScrolling = new ControllerScrollingGameObject.Init(backing.controllerScrolling,
          canvasCamera, mouse, Option<CustomScrollRect>.None
        );
        // Tracked so Dispose releases the scrolling helper together with the click subscriptions.
        tracker.track(controllerScrolling);

        // The screen starts with both panels closed.
        hidePanels();

        levelInfoPanel.playButton
          .uiClick().subscribe(tracker, _ => {
            hidePanels();
            advancedPlayClick.push(selectedLevelId);
          });

        backing.levelSelectPanel.levelButtonClick.subscribe(
          tracker, levelId => {
            if (world.canPlayLevel(levelId))
              showLevelInfoPanel(levelId);
          }
        );

        levelInfoPanel.closeButton.uiClick()
          .join(gasRefillPanel.closeButton.uiClick())
          .subscribe(tracker, _ => hidePanels());

        // Merges the three refill buttons into one stream of modes; each click sends a
        // ScreenEventRefillClicked with that mode and this screen's analytics name.
        joinAll(new[] {
          gasRefillPanel.freeRefill.uiClick().map(_ => ScreenEventRefillClicked.Mode.Free),
          gasRefillPanel.buyRefill.uiClick().map(_ => ScreenEventRefillClicked.Mode.Buy),
          gasRefillPanel.watchVideo.uiClick().map(_ => ScreenEventRefillClicked.Mode.WatchAd)
        }).subscribe(tracker, mode => eventStream.push(new ScreenEventRefillClicked(mode, this.analyticsScreenName())));

        backing.refillButton.uiClick().subscribe(tracker, _ => showRefillPanel());
      }

      public override void onEnter() {
        base.onEnter();
        hidePanels();
        // Scrolling runs only while the screen is entered, and disable turns it off again before
        // the base disable runs.
        controllerScrolling.setEnabled(true);
      }

      public override void disable() {
        controllerScrolling.setEnabled(false);
        base.disable();
      }

      /// <summary>
      /// Back closes whichever panel is open and returns true as handled; with no panel open it
      /// returns false.
      /// </summary>
      public override bool handleBack() {
        if (levelInfoPanel.gameObject.activeSelf
            || gasRefillPanel.gameObject.activeSelf
        ) {
          hidePanels();
          return true;
        }
        return false;
      }

      private void hidePanels() {
        levelInfoPanel.gameObject.SetActive(false);
        hideRefillPanel();
      }

      public void showLevelInfoPanel(LevelId levelId) {
        hidePanels();
        selectedLevelId = levelId;

        levelInfoPanel.gameObject.SetActive(true);
        levelInfoPanel.setLevel(levelId, world);
      }

      public void showRefillPanel() {
        hidePanels();
        gasRefillPanel.show();
      }

      public void hideRefillPanel() => gasRefillPanel.hide();
    }
  }
}
