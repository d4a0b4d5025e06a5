// The screen flow walked as a player would: start screen, level select, levels won and lost, no-ads, buy coins, fuel.
using System;
using System.Linq;
using Assets.Code;
using Assets.Code.CarVisuals;
using Assets.Code.Currency;
using Assets.Code.Screens.Coins;
using Assets.Code.Init;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.ScreenElements;
using com.tinylabproductions.TLPLib.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the game's screens the way a player would by calling the click forwarders directly and
/// stepping frames. Each scenario starts on the screen the previous one left, so they must run in
/// the order Program calls them.
/// </summary>
public class Flow {
  readonly GameInit game;

  public Flow(GameInit game) { this.game = game; }

  /// <summary>
  /// Sends a pointer click to the object's UIClickForwarder; this throws if the object has none.
  /// </summary>
  public static void click(GameObject g) => g.GetComponent<UIClickForwarder>().OnPointerClick(new PointerEventData());
  /// <summary>
  /// Lists, separated by spaces, the names of the click forwarders under c that are active in the
  /// hierarchy.
  /// </summary>
  static string shown(Component c) => string.Join(" ", c.GetComponentsInChildren<UIClickForwarder>().Where(b => b.gameObject.activeInHierarchy).Select(b => b.name));
  /// <summary>
  /// Searches the whole scene root, the game object's parent, including inactive objects. It
  /// returns the first match or null.
  /// </summary>
  public T screen<T>() where T : Component => game.transform.parent.GetComponentInChildren<T>(true);

  /// <summary>
  /// Prints "none" when no screen is current.
  /// </summary>
  void say(string what) =>
    Console.WriteLine($"{what}: screen {game.screens.current.fold("none", s => s.screenType.ToString())}, fuel {game.fuel.currentFuel.value}");

  public void playLevel(int number) {
    var select = screen<LevelSelectScreenAdvanced>();
    // number is 1-based, so level 1 clicks button index 0.
    click(select.get<LevelSelectPanelBase>("levelSelectPanel").get<UIClickForwarder[]>("_levelButtons")[number - 1].gameObject);
    var info = select.get<LevelInfoPanelBinding>("levelInfoPanel");
    Console.WriteLine($"level {number} picked: info panel {info.gameObject.activeSelf}: level {info.get<Text>("_levelNumber").text}, " +
      $"\"{info.get<Text>("_achievement1").text}\", \"{info.get<Text>("_achievement2").text}\"");
    click(info.playButton);
  }

  public void drive(int frames) {
    var car = game.car;
    var animation = car.GetComponentInChildren<CarAnimationWithSkeletonAnimation>();
    Host.setKey(KeyCode.RightArrow, true);
    // Integer division means a report every 20 frames: 40 frames give two reports, and anything
    // under 20 gives none but still releases the key and runs 30 more frames.
    for (var i = 1; i <= frames / 20; i++) {
      Host.steps(20);
      Console.WriteLine($"  right arrow held {20 * i} frames: car at x {car.body.position.x:F2}, speed {car.body.velocity.x:F2}, " +
        $"angle {car.body.rotation:F0}, wheel animation speed {animation.skeletonAnimation.timeScale:F2}");
    }
    Host.setKey(KeyCode.RightArrow, false);
    Host.steps(30);
    Console.WriteLine($"  released 30 frames: car at x {car.body.position.x:F2}, speed {car.body.velocity.x:F2}, wheel animation speed {animation.skeletonAnimation.timeScale:F2}");
  }

  public void collectItems() {
    // Destroy takes effect at the end of a frame, so the 60 steps after it let the items' owner
    // see them gone.
    foreach (Transform item in game.levelItems.transform) UnityEngine.Object.Destroy(item.gameObject);
    Host.steps(60);
    say($"the level's items collected: their onComplete event played the fanfare {Program.sound(game, "fanfare").isPlaying}, won {screen<LevelFinishedScreenAdvanced>().get<GameObject>("wonGO").activeSelf}, buttons [{shown(screen<LevelFinishedScreenAdvanced>())}]");
  }

  public void lose() {
    var car = game.car;
    car.transform.rotation = Quaternion.Euler(0, 0, 180);
    var frames = 0;
    // Stops when the car is lost, has been replaced or disabled, or after 600 frames, which is 12
    // s at 0.02 s per frame.
    while (game.car == car && car.gameObject.activeInHierarchy && !car.lost && frames < 600) {
      car.SendMessage("OnCollisionEnter2D", new Collision2D(null)); // the host's contact: the flipped body lies on the ground
      Host.step(0.02f);
      frames++;
    }
    Host.steps(60);
    // frames × 0.02 turns the count into seconds, the same step size used above.
    say($"car flipped over on its roof for {frames * 0.02f:F1} s: lost, won {screen<LevelFinishedScreenAdvanced>().get<GameObject>("wonGO").activeSelf}, buttons [{shown(screen<LevelFinishedScreenAdvanced>())}]");
  }

  public void press(string button) {
    // button names a field of the finished screen, such as "next" or "restartOnLose"; one step
    // then lets the screen change.
    click(screen<LevelFinishedScreenAdvanced>().get<UIClickForwarder>(button).gameObject);
    Host.step();
  }

  public void startToFirstWin() {
    Host.steps(150);
    var start = screen<StartScreen>();
    var games = start.get<System.Collections.Generic.List<Transform>>("promoGamePlaces").SelectMany(p => p.GetComponentsInChildren<MoreGames.GamePlaceBinding>(true)).ToList();
    say($"start screen: x-promo games shown {games.Count(g => g.gameObject.activeInHierarchy)}");
    // Clicks the first promo game; this throws if none was created.
    click(games[0].button.gameObject);
    click(start.get<UIClickForwarder>("_start").gameObject);
    say("play pressed");
    playLevel(1);
    say("play pressed on the info panel");
    drive(40);
    collectItems();
    press("continueOnWin");
    // The LevelId uses the "demo" prefix that DemoScene gave the world.
    say($"continue: level 2 playable {game.worldModel.canPlayLevel(new Assets.Code.Models.LevelId("demo", new Assets.Code.Models.LevelNumber(2)))}");
    // Escape is held for a single frame.
    Host.setKey(KeyCode.Escape, true);
    Host.step();
    Host.setKey(KeyCode.Escape, false);
    say("Escape on the level select: the finished level is not gone back to");
    click(start.get<UIClickForwarder>("_start").gameObject);
    say("play pressed");
  }

  public void secondWinNextAndLoss() {
    playLevel(1);
    say("play pressed on the info panel");
    drive(40);
    collectItems();
    press("next");
    say("next");
    lose();
    press("homeOnLose");
    say("home");
  }

  public void noAdsBuyCoinsAndNoFuel(Action pressNoAds) {
    pressNoAds();
    say("no-ads button");
    click(screen<NoAdsScreen>().get<UIClickForwarder>("_unlock").gameObject);
    Host.steps(5);
    say("unlock pressed, billing answers unpaid: nothing changes");
    click(screen<NoAdsScreen>().get<UIClickForwarder>("_close").gameObject);
    say("close");
    click(screen<GameCoinsView>().get<UIClickForwarder>("buyCoins").gameObject);
    say("coins view's buy pressed");
    var dialog = screen<BuyCoinsScreen>().GetComponentInChildren<BuyCoinsDialogBinding>();
    var buttons = dialog.GetComponentsInChildren<BuyCoinsButton>();
    Console.WriteLine($"  buy-coins screen: {string.Join(", ", buttons.Select(b => $"{b.amount.text} coins for {b.price.text}"))}, " +
      $"free coins offered {dialog.get<object>("freeCoinsOpt").get<BuyCoinsDialogBinding.FreeCoinsBinding>("_value").freeCoinsContainer.activeSelf} (the ads stand-in has no rewarded ad)");
    click(buttons[1].button.gameObject);
    Host.steps(5);
    say($"  {buttons[1].amount.text} coins pressed, billing answers unpaid: coins {game.coins.savedCoins}");
    var back = screen<BackButton>();
    // The back button is driven by a press and a release rather than a click.
    back.button.OnPointerDown(new PointerEventData());
    back.button.OnPointerUp(new PointerEventData());
    say("back button released");
    click(screen<StartScreen>().get<UIClickForwarder>("_start").gameObject);
    playLevel(1);
    say("play pressed on the info panel");
    lose();
    press("restartOnLose");
    say("restart");
    // A second loss followed by a restart is expected to leave the fuel empty, so the line below
    // reads the refill panel.
    lose();
    press("restartOnLose");
    say($"restart with no fuel: refill panel shown {screen<LevelSelectScreenAdvanced>().get<GasRefillPanelBinding>("gasRefillPanel").gameObject.activeSelf}");
  }
}
