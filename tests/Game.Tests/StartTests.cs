// Tests through the bootstrap of the example's scene: mining and placing, buy coins, the screen flow, the world car.
using System.Linq;
using Assets.Code.Currency;
using Assets.Code.CarVisuals;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Bindings;
using Code.Blocks;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.unity_serialization;
using com.tinylabproductions.TLPGame.Purchases;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  public class StartTests {
    public StartTests() => Scene.reset();

    static void escape() {
      Host.setKey(KeyCode.Escape, true);
      Host.step();
      Host.setKey(KeyCode.Escape, false);
    }

    /// <summary>
    /// Holds the left button over grid cell (x, y) for the given number of frames, then releases
    /// and steps one more frame so the release is seen. For example, touch(1, 0, 10) puts the mouse
    /// at (1068, 540) and runs 11 frames in all.
    /// </summary>
    static void touch(int x, int y, int frames) {
      Host.setMouse(new Vector3(960 + x * 108, 540 + y * 108, 0));
      Host.setKey(KeyCode.Mouse0, true);
      Host.steps(frames);
      Host.setKey(KeyCode.Mouse0, false);
      Host.step();
    }

    /// <summary>
    /// Mining needs more than a short hold. A mined block goes into the inventory. A tap on an
    /// empty cell places the owned block there. Placing it at the tutorial's spot fires the
    /// tutorial's events.
    /// </summary>
    [Fact]
    public void a_mined_block_reaches_the_inventory_and_a_placed_one_leaves_it() {
      var game = DemoScene.build();
      var grid = game.get<BlockGridManager>("grid");
      var place = new GameObject("place").transform;
      place.position = new Vector3(3, 0, 0);
      var (before, placed) = (new Counter(), new Counter());
      // The tutorial's fields are filled through set. Each event only increments a counter, so the
      // test can count how often the tutorial fires them.
      var tutorial = new BlockPlacingTutorial().set("_beforePlacing", new[] { Scene.ev(before.inc) }).set("_placesWithEvents", new[] {
        new BlockPlacingTutorial.PlaceWithEvents().set("_blockPlace", place).set("_whenBlockPlaced", new[] { Scene.ev(placed.inc) }) });
      game.set("placingTutorial", new UnityOptionBlockPlacingTutorial().set("_isSome", true).set("_value", tutorial));
      // The first frame runs the before-placing events once, before any touch.
      Host.step();
      Assert.Equal(1, before.n);
      var inventory = game.blockInventory;
      // Reads a grid cell as the block type's name, or "empty" when the cell holds no block.
      string cell(int x, int y) => grid.getBlock(new Point2D(x, y)).fold("empty", b => b.blockType.name);

      // Ten held frames leave the dirt in place and add nothing to the inventory.
      touch(1, 0, 10);
      Assert.Equal("dirt", cell(1, 0));
      Assert.Empty(inventory.blocksOwned);

      // After a 40-frame hold the cell is empty. The inventory holds exactly one block type, with
      // an amount of 1.
      touch(1, 0, 40);
      Assert.Equal("empty", cell(1, 0));
      var dirt = inventory.blocksOwned.Keys.Single();
      Assert.Equal(1u, inventory.amountOfBlocks(dirt));

      // One frame on the empty cell (3, 0), which is the tutorial place's position, puts the owned
      // dirt there. This empties the inventory and fires the placed event once. All tutorial
      // places then count as done.
      touch(3, 0, 1);
      Assert.Equal("dirt", cell(3, 0));
      Assert.Empty(inventory.blocksOwned);
      Assert.Equal((1, 1, true), (before.n, placed.n, tutorial.allBlocksPlacedRx.value));

      // With the inventory empty, a tap on another empty cell places nothing.
      touch(4, 0, 1);
      Assert.Equal("empty", cell(4, 0));

      // Held on the dirt at (2,0), then slid onto the stone at (2,-1): mining is interrupted and goes on there.
      Host.setMouse(new Vector3(960 + 2 * 108, 540, 0));
      // The button stays down across the touch below, so the pointer moves to (2, -1) without a
      // release. The release comes only after the 70 frames there.
      Host.setKey(KeyCode.Mouse0, true);
      Host.steps(5);
      touch(2, -1, 70);
      Assert.Equal(("dirt", "empty"), (cell(2, 0), cell(2, -1)));
      // The interrupted sound is looked up among all children of the game's parent object.
      Assert.True(game.transform.parent.GetComponentsInChildren<AudioSource>().Single(a => a.name == "interruptedSound").isPlaying);
    }
  
    [Fact]
    public void the_coins_view_opens_buy_coins_whose_buttons_go_to_billing_and_close_goes_back() {
      var game = DemoScene.build();
      Host.step();
      // Clicking the coins view's buy-coins forwarder switches the current screen to BuyCoins.
      Flow.click(game.get<GameCoinsView>("coinsView").get<UIClickForwarder>("buyCoins").gameObject);
      Assert.Equal(ScreensEnum.BuyCoins, game.screens.current.get.screenType);
      var dialog = game.get<BuyCoinsScreen>("buyCoinsScreen").GetComponentInChildren<BuyCoinsDialogBinding>();
      var buttons = dialog.GetComponentsInChildren<BuyCoinsButton>();
      Assert.Equal(new[] { "100 $0.99", "500 $3.99" }, buttons.Select(b => $"{b.amount.text} {b.price.text}"));
      var free = dialog.get<object>("freeCoinsOpt").get<BuyCoinsDialogBinding.FreeCoinsBinding>("_value");
      Assert.False(free.freeCoinsContainer.activeSelf);
      // After the free-coins click and a buy click with no purchase approved, both the saved and
      // the shown coins stand at 100 once 90 frames have run.
      Flow.click(free.clickForwarded.gameObject);
      Flow.click(buttons[0].button.gameObject);
      Host.steps(90);
      Assert.Equal((100, 100), (game.coins.savedCoins, game.coins.viewCoins));

      // With the next purchase of the first coin product approved, the same button adds 100 more
      // coins. Within 300 frames the game is back on the Start screen.
      game.iab.approveNextPurchase(game.get<VirtualCurrencyIAP[]>("coinsIAPs")[0]);
      Flow.click(buttons[0].button.gameObject);
      Host.steps(300);
      Assert.Equal((200, 200), (game.coins.savedCoins, game.coins.viewCoins));
      Assert.Equal(ScreensEnum.Start, game.screens.current.get.screenType);
      Flow.click(game.get<GameCoinsView>("coinsView").get<UIClickForwarder>("buyCoins").gameObject);
      // The close button is an option. Its value is taken with get, so the dialog must have one.
      Flow.click(dialog.get<UnityOptionUIClickForwarder>("closeButton").value.get.gameObject);
      Assert.Equal(ScreensEnum.Start, game.screens.current.get.screenType);
    }

    [Fact]
    public void one_screen_at_a_time_from_start_to_a_won_and_a_lost_level_and_back() {
      Physics2D.gravity = Vector2.zero; // no ground holds the car: the flipped car lies where it is
      var game = DemoScene.build();
      Host.step();
      var flow = new Flow(game);
      ScreensEnum shown() => game.screens.current.get.screenType;
      var start = flow.screen<StartScreen>();
      Assert.Equal(ScreensEnum.Start, shown());
      // Escape on the Start screen leaves it where it is.
      escape();
      Assert.Equal(ScreensEnum.Start, shown());
      Flow.click(start.get<UIClickForwarder>("_start").gameObject);
      Assert.False(start.gameObject.activeSelf);
      flow.playLevel(1);
      var info = flow.screen<LevelSelectScreenAdvanced>().get<LevelInfoPanelBinding>("levelInfoPanel");
      Assert.Equal(new[] { "Complete level in 1:00", "Find special star" }, new[] { "_achievement1", "_achievement2" }.Select(f => info.get<Text>(f).text));
      // Playing level 1 leaves fuel at 4. The later plays assert 2 and then 0.
      Assert.Equal((ScreensEnum.Play, 4), (shown(), game.fuel.currentFuel.value));

      flow.collectItems();
      // Collecting all items finishes the level as won. The "next" button stays hidden after this
      // first win.
      var finished = flow.screen<LevelFinishedScreenAdvanced>();
      Assert.Equal((ScreensEnum.LevelFinished, true), (shown(), finished.get<GameObject>("wonGO").activeSelf));
      Assert.False(finished.get<UIClickForwarder>("next").gameObject.activeSelf);
      // Continue after the win goes to level select. Escape there goes back to Start.
      flow.press("continueOnWin");
      Assert.Equal(ScreensEnum.LevelSelect, shown());
      escape();
      Assert.Equal(ScreensEnum.Start, shown());
      Flow.click(start.get<UIClickForwarder>("_start").gameObject);
      flow.playLevel(1);
      flow.collectItems();
      flow.press("next");
      Assert.Equal((ScreensEnum.Play, 2), (shown(), game.fuel.currentFuel.value));
      // A lost level shows the lost object on the same finished screen. Level 3 is still not
      // playable afterwards.
      flow.lose();
      Assert.Equal((ScreensEnum.LevelFinished, true), (shown(), finished.get<GameObject>("lostGO").activeSelf));
      Assert.False(game.worldModel.canPlayLevel(new LevelId("demo", new LevelNumber(3))));
      // Escape from the finished screen goes to level select, not to Start.
      escape();
      Assert.Equal(ScreensEnum.LevelSelect, shown());
      flow.playLevel(1);
      flow.lose();
      flow.press("restartOnLose");
      Assert.Equal((ScreensEnum.Play, 0), (shown(), game.fuel.currentFuel.value));
      flow.lose();
      flow.press("homeOnLose");
      Assert.Equal(ScreensEnum.Start, shown());

      // The pause panel's no-ads button opens the NoAds screen. Unlock keeps that screen open, and
      // close returns to Start.
      Flow.click(game.get<MinecraftPausePanelBinding>("pausePanel").get<UIClickForwarder>("noAds").gameObject);
      Flow.click(flow.screen<NoAdsScreen>().get<UIClickForwarder>("_unlock").gameObject);
      Assert.Equal(ScreensEnum.NoAds, shown());
      Flow.click(flow.screen<NoAdsScreen>().get<UIClickForwarder>("_close").gameObject);
      Assert.Equal(ScreensEnum.Start, shown());
    }

    [Fact]
    public void the_world_car_goes_faster_after_the_speed_upgrade_and_its_part_animation_follows_the_wheel() {
      Physics2D.gravity = Vector2.zero;
      var game = DemoScene.build();
      Host.step();
      var flow = new Flow(game);
      // Plays level 1 from level select and drives right for 40 frames, then leaves with escape.
      // It returns the body's horizontal speed. While driving, the skeleton animation's time scale
      // must equal the left wheel's angular velocity times -0.01, to three decimal places.
      float drive() {
        flow.playLevel(1);
        var car = (Assets.Code.Car) game.car;
        Assert.Equal(new Vector3(0, -5, 0), car.transform.position);
        Host.setKey(KeyCode.RightArrow, true);
        Host.steps(40);
        Host.setKey(KeyCode.RightArrow, false);
        Assert.Equal(-car.leftWheel.angularVelocity * 0.01f, car.GetComponentInChildren<CarAnimationWithSkeletonAnimation>().skeletonAnimation.timeScale, 3);
        escape();
        return car.body.velocity.x;
      }
      Flow.click(flow.screen<StartScreen>().get<UIClickForwarder>("_start").gameObject);
      var slow = drive();
      flow.collectItems(); // the level left by back is over: no finished screen
      Assert.Equal(ScreensEnum.LevelSelect, game.screens.current.get.screenType);
      // The speed upgrade raises the calculated top speed from 20 to 25. The second drive must
      // then end more than 3 faster than the first.
      Assert.Equal(20, game.car.calculatedMaxSpeed);
      game.upgradeModels.carSpeed.upgrade();
      Assert.True(drive() > slow + 3);
      Assert.Equal(25, game.car.calculatedMaxSpeed);
    }
  }
}
