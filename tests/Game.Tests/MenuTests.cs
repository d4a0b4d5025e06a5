// Tests of the menus, coins and world: the screens' Init classes built from their bindings.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Assets.Code;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.ScreenElements;
using Assets.Code.UI;
using com.tinylabproductions.TLPGame.AdNetworks;
using com.tinylabproductions.TLPGame.Configuration;
using com.tinylabproductions.TLPGame.Init;
using com.tinylabproductions.TLPGame.Purchases;
using com.tinylabproductions.TLPGame.tlpiab;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using com.tinylabproductions.TLPLib.Tween.fun_tween;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using AT = Assets.Code.WorldBinding.AchievementType;

namespace Game.Tests {
  /// <summary>
  /// xUnit creates a new instance for every [Fact], so the constructor's Scene.reset runs before
  /// each test and each test gets its own events subject, into which the screens under test push
  /// their ScreenEvents.
  /// </summary>
  public class MenuTests {
    public MenuTests() => Scene.reset();

    /// <summary>
    /// Tracker handed to every subscribe call in these tests; it is a no-op instance, so the
    /// subscriptions are not tied to any owner that ends them during a test.
    /// </summary>
    static readonly IDisposableTracker none = NoOpDisposableTracker.instance;
    readonly Subject<ScreenEvent> events = new Subject<ScreenEvent>();
    /// <summary>
    /// Subscribes a new list to events and returns it; events are added to the list as they are
    /// pushed, so a test can read it after its clicks.
    /// </summary>
    List<ScreenEvent> got() { var l = new List<ScreenEvent>(); events.subscribe(none, l.Add); return l; }

    internal static T kid<T>(Component p, string n) where T : Component => Scene.add<T>(n, p.transform);
    /// <summary>
    /// Bare child object; SetParent with worldPositionStays false keeps its local position,
    /// rotation and scale at identity under the parent.
    /// </summary>
    internal static GameObject kid(Component p, string n) { var g = new GameObject(n); g.transform.SetParent(p.transform, false); return g; }
    internal static RectTransform rt(Component p, string n) {
      // The object is created with a RectTransform component, which takes the place of its
      // Transform, so the cast of g.transform holds.
      var g = new GameObject(n, typeof(RectTransform)); g.transform.SetParent(p.transform, false); return (RectTransform) g.transform;
    }
    internal static void click(Component c) => click(c.gameObject);
    /// <summary>
    /// Simulates a click by calling the forwarder's OnPointerClick with a blank PointerEventData,
    /// without the event system; the object must carry a UIClickForwarder, since GetComponent
    /// otherwise gives null and the call throws.
    /// </summary>
    internal static void click(GameObject g) => g.GetComponent<UIClickForwarder>().OnPointerClick(new PointerEventData());
    /// <summary>
    /// Square w×w sprite over the whole of a new texture, pivot in the middle; each call makes a
    /// new instance, so Assert.Same can tell sprites apart.
    /// </summary>
    internal static Sprite sprite(int w = 10) => Sprite.Create(new Texture2D(w, w), new Rect(0, 0, w, w), new Vector2(0.5f, 0.5f));
    /// <summary>
    /// Runs a with Console output redirected and keeps only the lines starting with "Error", joined
    /// by newlines: output "Info a\nError b" gives "Error b". The finally restores the previous
    /// writer even when a throws.
    /// </summary>
    internal static string errors(Action a) {
      var was = Console.Out; var w = new StringWriter(); Console.SetOut(w);
      try { a(); } finally { Console.SetOut(was); }
      return string.Join("\n", w.ToString().Split('\n').Where(l => l.StartsWith("Error")));
    }
    /// <summary>
    /// Builds an option value of type O by writing its private _isSome and _value fields, the way a
    /// serialized option holds them; used below for UnityOptionInt fields.
    /// </summary>
    static O opt<O>(object v) where O : new() => new O().set("_isSome", true).set("_value", v);

    /// <summary>
    /// The start screen takes its play sprite and logo offset from Init, fills its one promo place
    /// from the xpromo config and turns both promo clicks into ScreenEventMoreGamesClicked.
    /// </summary>
    [Fact]
    public void start_screen_shows_play_logo_xpromo_and_pushes_clicks() {
      var s = Scene.add<StartScreen>("start");
      var play = kid<Image>(s, "play"); var xp = kid<UIClickForwarder>(s, "xp"); var banner = kid<Image>(s, "banner");
      var title = kid<Text>(s, "title"); var places = rt(s, "places"); var place = kid(places, "p0").transform;
      // The place prefab needs its button and logo fields set before the screen copies it into a
      // place slot.
      var prefab = Scene.prefab<MoreGames.GamePlaceBinding>("place");
      prefab.set("_button", prefab.gameObject.AddComponent<UIClickForwarder>()).set("_logo", prefab.gameObject.AddComponent<Image>());
      // This offset is expected back as the local position of _startButtonOffsetTransform once
      // Init has run.
      var logo = Scene.prefab<LogoUIBinding>("logo").set("_playButtonOffset", new Vector3(3, 4, 0));
      s.set("_start", kid<UIClickForwarder>(s, "startBtn")).set("_startImage", play).set("tlpXPromo", xp)
        .set("_xpromoBackgroundBanner", banner).set("title", title).set("promoGamePlacesParent", places)
        .set("promoGamePlaces", new List<Transform> { place }).set("xpromoGamePrefabBinding", prefab);
      // Each of these fields gets its own RectTransform child, named after the field.
      foreach (var f in new[] { "_startButtonOffsetTransform", "_settings", "_miniGamesInstantiateTransform", "_miniGamesInstantiateTransformLarge" })
        s.set(f, rt(s, f));
      var tex = new Texture2D(8, 8);
      XPromoApp app(string url, bool installed) => new XPromoApp(url, installed, tex, new GridButtonSettings(Option<string>.None));
      // Three apps, the first marked installed; with a single place slot the test expects that
      // slot to show "b", the first app not marked installed, and its click to carry that app.
      var cfg = new DelayedInitSubsystem<TLPXPromoStatefulConfig>(() => new TLPXPromoStatefulConfig(
        new XPromoShared(Color.white), ImmutableList.Create(app("installed", true), app("b", false), app("c", false))));
      var icon = sprite();
      RectTransform miniGames = null;
      // No GreedyGame promotion; the mini-game callback only records the small transform it is
      // given, which is then compared with _miniGamesInstantiateTransform.
      var init = new StartScreen.Init(s, cfg, F.some(logo), icon, events, Option<GreedyGamePromotion.Init>.None,
        F.some<StartScreen.Init.CreateMiniGameButton>((small, large) => miniGames = small), new UnlockedFeatures(true));
      var ev = got();
      Assert.Same(icon, play.sprite);
      Assert.Equal(new Vector3(3, 4, 0), s.get<RectTransform>("_startButtonOffsetTransform").localPosition);
      // Exactly one logo copy ends up under the screen.
      Assert.Single(s.GetComponentsInChildren<LogoUIBinding>());
      Assert.Same(s.get<RectTransform>("_miniGamesInstantiateTransform"), miniGames);

      // Promo visibility is set before onEnter, which starts the play button's entry animation.
      init.setTLPXPromoVisible(true);
      init.onEnter();
      // After 36 steps the button is still on its way in, well below its rest position; after 200
      // more it has settled at y 0, to three decimals.
      Host.steps(36);
      Assert.InRange(play.transform.localPosition.y, -1000, -100);
      Host.steps(200);
      Assert.Equal(0, play.transform.localPosition.y, 3);
      // The promo game was copied from the prefab into the single place, which holds exactly one
      // child.
      var game = place.GetComponentInChildren<MoreGames.GamePlaceBinding>();
      Assert.True(game.gameObject.activeSelf && title.gameObject.activeSelf && banner.gameObject.activeSelf);
      Assert.Equal(1, place.childCount);
      // The place's button sends the app it shows (url "b"); the general xpromo forwarder sends an
      // event with no game, so two events arrive in click order.
      click(game.button);
      click(xp);
      var more = ev.Cast<ScreenEventMoreGamesClicked>().ToList();
      Assert.Equal(2, more.Count);
      Assert.Equal("b", more[0].game.get.app.url);
      Assert.True(more[1].game.isNone);
    }

    /// <summary>
    /// World "w1" with three levels by default, advanced mode on, and achievement entries for
    /// levels 1 and 2 only: level 1 pairs TIME 75 with STAR 0, level 2 BACKFLIPS 1 with FRONTFLIPS
    /// 3.
    /// </summary>
    static WorldBinding world(int levels = 3) {
      WorldBinding.LevelAchievments a(int lvl, AT t1, int v1, AT t2, int v2) => new WorldBinding.LevelAchievments {
        sceneRef = new RuntimeSceneRef().set("_sceneName", $"w1 Level {lvl}"),
        achievement1 = new WorldBinding.Achievment { type = t1, value = v1 }, achievement2 = new WorldBinding.Achievment { type = t2, value = v2 }
      };
      var wb = Scene.add<WorldBinding>("world").set("_prefix", "w1").set("_numberOfLevels", levels).set("_advancedMode", true)
        .set("achievements", new List<WorldBinding.LevelAchievments> { a(1, AT.TIME, 75, AT.STAR, 0), a(2, AT.BACKFLIPS, 1, AT.FRONTFLIPS, 3) });
      return wb;
    }

    /// <summary>
    /// Level select panel with three buttons, level0 to level2; the tests click index i for level
    /// number i + 1.
    /// </summary>
    static LevelSelectPanelBase panel(WorldBinding wb, Component parent, out UIClickForwarder[] buttons) {
      var p = kid<LevelSelectPanelBase>(parent, "panel");
      buttons = Enumerable.Range(0, 3).Select(i => kid<UIClickForwarder>(p, "level" + i)).ToArray();
      return p.set("_world", wb).set("_levelButtons", buttons);
    }

    (LevelSelectScreenAdvanced.Init, LevelSelectScreenAdvanced, UIClickForwarder[]) advanced(WorldModel w) {
      // Builds the advanced level select with its info panel (play, close, three texts), gas
      // refill panel (close and three refill buttons), scroll content and refill button, then
      // calls createScreen and onEnter. The cast needs createScreen to return the advanced Init,
      // otherwise it throws InvalidCastException.
      var s = Scene.add<LevelSelectScreenAdvanced>("levelSelect");
      var info = kid<LevelInfoPanelBinding>(s, "info");
      foreach (var f in new[] { "_playButton", "_closeButton" }) info.set(f, kid(info, f));
      foreach (var f in new[] { "_levelNumber", "_achievement1", "_achievement2" }) info.set(f, kid<Text>(info, f));
      var gas = kid<GasRefillPanelBinding>(s, "gas");
      foreach (var f in new[] { "_closeButton", "_freeRefill", "_buyRefill", "_watchVideo" }) gas.set(f, kid(gas, f));
      var scroll = kid<ControllerScrollingGameObject>(s, "scroll");
      scroll.set("_content", kid(scroll, "content").transform);
      s.set("levelSelectPanel", panel(w.binding, s, out var buttons)).set("levelInfoPanel", info).set("gasRefillPanel", gas)
        .set("refillButton", kid(s, "refill")).set("controllerScrolling", scroll);
      // A new camera and a reactive screen position at zero.
      var init = (LevelSelectScreenAdvanced.Init) s.createScreen(events, w, Scene.add<Camera>(), RxRef.a(new ScreenPosition(Vector2.zero)));
      init.onEnter();
      return (init, s, buttons);
    }

    /// <summary>
    /// The basic screen starts a level on click; the advanced one opens an info panel first and
    /// turns the gas panel's three buttons into refill events.
    /// </summary>
    [Fact]
    public void level_select_starts_levels_and_advanced_panels_push_refills() {
      var w = new WorldModel(world());
      // The basic screen's panel sits under a new Canvas, and its createScreen gets null for
      // camera and position.
      var basic = Scene.add<LevelSelectScreen>("basic").set("levelSelectPanel", panel(w.binding, Scene.add<Canvas>(), out var bb));
      var started = new List<LevelId>();
      basic.createScreen(events, w, null, null).levelStart.subscribe(none, started.Add);
      // Button index 1 starts level 2 of w1 straight away, with no panel in between.
      click(bb[1]);
      Assert.Equal(new[] { new LevelId("w1", new LevelNumber(2)) }, started);

      var ev = got();
      var (init, s, buttons) = advanced(w);
      var info = s.get<LevelInfoPanelBinding>("levelInfoPanel"); var gas = s.get<GasRefillPanelBinding>("gasRefillPanel");
      init.levelStart.subscribe(none, started.Add);
      Assert.False(info.gameObject.activeSelf || gas.gameObject.activeSelf);
      // Level 1 is open from the start, so its button opens the info panel showing "1" instead of
      // starting the level; play then starts it and closes the panel.
      click(buttons[0]);
      Assert.True(info.gameObject.activeSelf);
      Assert.Equal("1", info.get<Text>("_levelNumber").text);
      click(info.playButton);
      Assert.Equal(new LevelId("w1", new LevelNumber(1)), started.Last());
      Assert.False(info.gameObject.activeSelf);

      // The three refill buttons push Free, Buy and WatchAd in click order.
      click(s.get<GameObject>("refillButton"));
      Assert.True(gas.gameObject.activeSelf);
      click(gas.freeRefill); click(gas.buyRefill); click(gas.watchVideo);
      Assert.Equal(new[] { ScreenEventRefillClicked.Mode.Free, ScreenEventRefillClicked.Mode.Buy, ScreenEventRefillClicked.Mode.WatchAd },
        ev.Cast<ScreenEventRefillClicked>().Select(e => e.mode));
      // Back first closes the open gas panel and reports true; with nothing left open the next
      // back returns false.
      Assert.True(init.handleBack());
      Assert.False(gas.gameObject.activeSelf);
      Assert.False(init.handleBack());
    }

    /// <summary>
    /// With two levels, button 2 has no level and button 1 (level 2) stays shut until level 1 is
    /// completed; neither opens the info panel, and nothing starts because play is never clicked.
    /// </summary>
    [Fact]
    public void a_level_that_cannot_be_played_opens_no_panel() {
      var wb = world(2);
      var w = new WorldModel(wb);
      var (init, s, buttons) = advanced(w);
      var info = s.get<LevelInfoPanelBinding>("levelInfoPanel");
      var started = new List<LevelId>();
      init.levelStart.subscribe(none, started.Add);
      click(buttons[1]);
      click(buttons[2]);
      Assert.False(info.gameObject.activeSelf);
      // A level of another world is not playable in this model.
      Assert.False(w.canPlayLevel(new LevelId("w2", new LevelNumber(1))));
      // Completing level 1 opens level 2 but still leaves button 2 without a level.
      w.levelCompleted(new LevelId("w1", new LevelNumber(1)));
      click(buttons[2]);
      Assert.False(info.gameObject.activeSelf);
      click(buttons[1]);
      Assert.True(info.gameObject.activeSelf);
      click(info.closeButton);
      Assert.False(info.gameObject.activeSelf);
      Assert.Empty(started);
    }

    (LevelFinishedScreenAdvanced.Init, Dictionary<string, UIClickForwarder>, LevelFinishedScreenAdvanced) finished(bool won, bool firstPlay) {
      // Finished screen with seven buttons stored under their field names plus won and lost
      // objects; createScreen gets null or None for most services and an ads future that is
      // already completed. prepareForShowing sets level 1 of w1 and the won and first-play flags
      // before the test calls onEnter.
      var s = Scene.add<LevelFinishedScreenAdvanced>("finished");
      var b = new[] { "restartOnWin", "restartOnLose", "homeOnWin", "homeOnLose", "next", "continueOnWin", "continueOnLose" }
        .ToDictionary(n => n, n => kid<UIClickForwarder>(s, n));
      foreach (var kv in b) s.set(kv.Key, kv.Value);
      s.set("wonGO", kid(s, "won")).set("lostGO", kid(s, "lost"));
      var init = (LevelFinishedScreenAdvanced.Init) s.createScreen(events, null, null, null, null, Option<GameCoinsModel>.None,
        default, Future.successful(new TLPAds()), null, Option<CurrencyModule>.None);
      init.prepareForShowing(new LevelId("w1", new LevelNumber(1)), new Assets.Code.GameType.LevelCompletedNormalData(
        new Assets.Code.GameType.LevelCompletedCommonData(won)), firstPlay);
      return (init, b, s);
    }

    /// <summary>
    /// Names of the buttons whose own object is active.
    /// </summary>
    static string[] shown(Dictionary<string, UIClickForwarder> b) => b.Where(kv => kv.Value.gameObject.activeSelf).Select(kv => kv.Key).ToArray();

    /// <summary>
    /// A won repeat play: the result objects are set when preparing, the buttons only appear during
    /// onEnter's animation, and clicks become restart, next and home events.
    /// </summary>
    [Fact]
    public void level_finished_shows_result_animates_buttons_and_pushes_events() {
      var ev = got();
      var (init, b, s) = finished(true, false);
      var interstitials = 0;
      init.showInterstitial.subscribe(none, _ => interstitials++);
      Assert.True(s.get<GameObject>("wonGO").activeSelf);
      Assert.False(s.get<GameObject>("lostGO").activeSelf);
      Assert.Empty(shown(b));
      init.onEnter();
      // onEnter asks for one interstitial through showInterstitial.
      Assert.Equal(1, interstitials);
      // next starts at scale zero and grows in.
      Assert.Equal(Vector3.zero, b["next"].transform.localScale);
      Host.steps(60);
      // After 60 steps the restart and home buttons for both outcomes plus next are active and no
      // continue button is; the won-side ones have reached full scale.
      Assert.Equal(new[] { "restartOnWin", "restartOnLose", "homeOnWin", "homeOnLose", "next" }, shown(b));
      Assert.All(new[] { "homeOnWin", "restartOnWin", "next" }, n => Assert.Equal(Vector3.one, b[n].transform.localScale));
      // Clicking homeOnLose on a won screen still sends the home event.
      foreach (var n in new[] { "restartOnWin", "next", "homeOnLose" }) click(b[n]);
      Assert.Equal(new ScreenEvent[] { ScreenEventRestartClicked.instance, ScreenEventNextLevelClicked.instance, ScreenEventHomeClicked.instance }, ev);
      // This screen is not recorded in screen history.
      Assert.False(init.recordInHistory(null));
    }

    /// <summary>
    /// On a first play the finished screen offers only continue: both continue buttons are
    /// activated, but only the lost side's is scaled up.
    /// </summary>
    [Fact]
    public void lost_level_on_first_play_shows_only_continue() {
      var ev = got();
      var (init, b, s) = finished(false, true);
      Assert.True(s.get<GameObject>("lostGO").activeSelf);
      init.onEnter();
      Host.steps(30);
      Assert.Equal(new[] { "continueOnWin", "continueOnLose" }, shown(b));
      Assert.Equal(Vector3.one, b["continueOnLose"].transform.localScale);
      Assert.Equal(Vector3.zero, b["continueOnWin"].transform.localScale);
      click(b["continueOnLose"]);
      Assert.Equal(new ScreenEvent[] { ScreenEventContinueClicked.instance }, ev);
    }

    /// <summary>
    /// The box button's look depends on coins against the price of 100 and on free boxes: with too
    /// few coins the gray box spins, with enough the coloured box and glitter show, and a free box
    /// also shows the free text.
    /// </summary>
    [Fact]
    public void buy_box_button_states_by_coins_and_free_boxes() {
      var b = Scene.add<BuyBoxButton>("box");
      GameObject gray = kid(b, "gray"), color = kid(b, "color");
      DG.Tweening.DOTweenAnimation anim(GameObject g) {
        var a = g.AddComponent<DG.Tweening.DOTweenAnimation>();
        a.autoPlay = false; a.animationType = DG.Tweening.DOTweenAnimation.AnimationType.LocalRotate; a.endValueV3 = new Vector3(0, 0, 90);
        return a;
      }
      var glitter = kid<ParticleSystem>(b, "glitter"); var free = kid<Text>(b, "free");
      b.set("grayBoxRotateAnimation", anim(gray)).set("enabledBoxAnimations", new[] { anim(color) }).set("glitter", glitter)
        .set("colorBox", color).set("grayBox", gray).set("freeText", free);
      // Price is 100 and coins start at 50, below it.
      var coins = RxRef.a(50); var freeBoxes = RxRef.a(0);
      var init = new BuyBoxButton.Init(b, coins, 100, freeBoxes);
      var clicks = 0;
      init.uiClick.subscribe(none, _ => clicks++);
      // The button stays hidden until isActive is set.
      Assert.False(b.gameObject.activeSelf);
      init.isActive.value = true;
      Host.steps(10);
      // One digit per object in this order: button, gray box, colour box, glitter, free text; 1
      // means active.
      string state() => string.Concat(new[] { b.gameObject, gray, color, glitter.gameObject, free.gameObject }.Select(g => g.activeSelf ? "1" : "0"));
      // 50 < 100 gives button and gray box only, and after 10 steps the gray rotation tween has
      // moved past 1 degree.
      Assert.Equal("11000", state());
      Assert.True(gray.transform.localEulerAngles.z > 1);
      // 150 ≥ 100 switches to the colour box with glitter; the gray box's angle stops changing and
      // the colour box's tween runs.
      coins.value = 150;
      var angle = gray.transform.localEulerAngles.z;
      Host.steps(10);
      Assert.Equal("10110", state());
      Assert.Equal(angle, gray.transform.localEulerAngles.z);
      Assert.True(color.transform.localEulerAngles.z > 1);
      // No coins but one free box: colour box, glitter and free text show at once, with no step in
      // between.
      coins.value = 0; freeBoxes.value = 1;
      Assert.Equal("10111", state());
      click(b);
      Assert.Equal(1, clicks);
    }

    /// <summary>
    /// The coins view shows the count, the coin sprite and the icon's world position, enables
    /// buying together with the plus icon, and counts up to a new value over frames.
    /// </summary>
    [Fact]
    public void coins_view_counts_to_new_value_and_shows_plus_icon() {
      var v = Scene.add<GameCoinsView>("coinsView");
      var text = kid<Text>(v, "text"); var plus = kid(v, "plus"); var buy = kid<UIClickForwarder>(v, "buy");
      var icon = kid<Image>(v, "icon");
      icon.transform.position = new Vector3(2, 3, 0);
      v.set("gameCoinImage", icon).set("currencyText", text).set("buyCoins", buy).set("plusIcon", plus);
      var coins = new GameCoinsModel(10); var showPlus = RxRef.a(false); var coinSprite = sprite();
      var init = new GameCoinsView.Init(v, coins.viewCoinsRx, showPlus, coinSprite);
      Assert.Equal("10", text.text);
      Assert.Same(coinSprite, icon.sprite);
      // iconPosition is the icon's world position as set above.
      Assert.Equal(new Vector3(2, 3, 0), init.iconPosition);
      // Both the plus icon and the buy forwarder follow showPlus, which starts false.
      Assert.False(plus.activeSelf || buy.enabled);
      showPlus.value = true;
      Assert.True(plus.activeSelf && buy.enabled);
      // From 10 to 110 the text counts up: between 40 and 80 after 60 steps, exactly 110 after 70
      // more.
      coins.viewCoins = 110;
      Host.steps(60);
      Assert.InRange(int.Parse(text.text), 40, 80);
      Host.steps(70);
      Assert.Equal("110", text.text);
    }

    /// <summary>
    /// Fuel model from parsed config: maximum 5, one refill per 30 seconds, free refills on;
    /// purchased is the flag whose true value makes the model report full fuel.
    /// </summary>
    static AdvancedGameModel fuel(IRxVal<bool> purchased) => new AdvancedGameModel(com.tinylabproductions.TLPLib.Configuration.Config.parse(
      "{\"max_fuel\": 5, \"fuel_wait_seconds\": 30, \"free_refills\": true}", Assets.Code.Configuration.AdvancedMotoGameConfig.parser
    ).advancedSettings, purchased);

    /// <summary>
    /// Uses take one each, gotFuel adds one up to the maximum, and while purchased is true the
    /// model shows full fuel and a use does not lower the saved count.
    /// </summary>
    [Fact]
    public void fuel_from_config_used_per_play_refilled_and_never_short_once_purchased() {
      var purchased = RxRef.a(false);
      var m = fuel(purchased);
      Assert.Equal(5, m.currentFuel.value);
      Assert.True(m.freeRefills);
      // Two uses leave 3; 120 steps are far short of the 30 second wait, so the time to the next
      // refill is still between 27 and 30 seconds.
      m.useFuel(); m.useFuel();
      Host.steps(120);
      Assert.Equal(3, m.currentFuel.value);
      Assert.InRange(m.timeTillRefill().TotalSeconds, 27, 30);
      m.gotFuel();
      Assert.Equal(4, m.currentFuel.value);
      // fullRefill brings fuel to 5, and gotFuel cannot go past it.
      m.fullRefill(); m.gotFuel();
      Assert.Equal(5, m.currentFuel.value);
      // Fuel 4 reads 5 while purchased; the use made meanwhile is not taken, so clearing purchased
      // shows 4 again, which is also what PlayerPrefs holds under "advanced|fuel".
      m.useFuel();
      purchased.value = true;
      Assert.Equal(5, m.currentFuel.value);
      m.useFuel();
      purchased.value = false;
      Assert.Equal(4, m.currentFuel.value);
      Assert.Equal(4, PlayerPrefs.GetInt("advanced|fuel"));
    }

    /// <summary>
    /// Refills are counted from the saved time: fuel 1, last refill 65 seconds ago and a 30 second
    /// wait give two refills (fuel 3) and about 30 - 5 = 25 seconds to the next, the range allowing
    /// for time passed during the steps. A saved 9 loads as the maximum 5.
    /// </summary>
    [Fact]
    public void fuel_refills_one_per_wait_from_the_saved_refill_time() {
      PlayerPrefs.SetInt("advanced|fuel", 1);
      PlayerPrefs.SetString("advanced|lastRefill", (DateTime.Now - TimeSpan.FromSeconds(65)).Ticks.ToString());
      var m = fuel(RxRef.a(false));
      Assert.Equal(1, m.currentFuel.value);
      Host.steps(70);
      Assert.Equal(3, m.currentFuel.value);
      Assert.InRange(m.timeTillRefill().TotalSeconds, 24, 25.5);
      PlayerPrefs.SetInt("advanced|fuel", 9);
      Assert.Equal(5, fuel(RxRef.a(false)).currentFuel.value);
    }

    /// <summary>
    /// Plain int holder implementing Ref&lt;int&gt; for the timer.
    /// </summary>
    class IntRef : Ref<int> { public int value { get; set; } }

    /// <summary>
    /// From 10 down to 6 over 2 seconds in 0.1 second steps: about 2 / 0.1 = 20 frames, four pings
    /// for the four units moved (10→9→8→7→6), and done once, when update returns true.
    /// </summary>
    [Fact]
    public void timer_counts_to_target_with_pings_then_done() {
      var r = new IntRef { value = 10 };
      var t = new TimerData(r, 6, 2f);
      int pings = 0, done = 0;
      t.ping += () => pings++; t.done += () => done++;
      var frames = 0;
      while (!t.update()) { Host.step(0.1f); frames++; }
      Assert.Equal((6, 4, 1), (r.value, pings, done));
      Assert.InRange(frames, 20, 22);
    }

    /// <summary>
    /// The no-ads screen reports its type, has no coins view, and forwards unlock and close clicks
    /// in order; after onLeave its object is inactive.
    /// </summary>
    [Fact]
    public void no_ads_screen_shows_and_forwards_unlock_and_close() {
      var s = Scene.add<NoAdsScreen>("noAds");
      s.set("_unlock", kid<UIClickForwarder>(s, "unlock")).set("_close", kid<UIClickForwarder>(s, "close"));
      // The screen object starts inactive.
      s.gameObject.SetActive(false);
      var init = new NoAdsScreen.Init(s);
      var clicks = new List<string>();
      init.unlockClicked.subscribe(none, _ => clicks.Add("unlock"));
      init.closeClicked.subscribe(none, _ => clicks.Add("close"));
      Assert.Equal(Assets.Code.Screens.enums.ScreensEnum.NoAds, init.screenType);
      Assert.True(init.asScreenWithCoinsView.isNone);
      init.onEnter();
      click(s.get<UIClickForwarder>("_unlock")); click(s.get<UIClickForwarder>("_close"));
      init.onLeave();
      Assert.False(s.gameObject.activeSelf);
      Assert.Equal(new[] { "unlock", "close" }, clicks);
    }

    /// <summary>
    /// Reads labels, hit points, achievement texts and notification texts from the demo scene's
    /// world, and icons by achievement type.
    /// </summary>
    [Fact]
    public void world_labels_hp_achievements_notifications_and_icons() {
      // Offset 10 and the custom name "Hills" turn the three levels into "Hills Level 11" to
      // "Hills Level 13": the offset plus the 1-based level number.
      var wb = DemoScene.build().get<WorldBinding>("world").set("levelIndexOffset", 10).set("useCustomSceneName", true).set("_sceneName", "Hills");
      Assert.Equal(new[] { "Hills Level 11", "Hills Level 12", "Hills Level 13" }, wb.getAllLevelLabels().Select(l => l.name));
      // No starting hp until the option fields are written; then hp 3 with max 5.
      Assert.True(wb.playerStartingHp.isNone);
      wb.set("_playerStartingHp", opt<com.tinylabproductions.TLPLib.unity_serialization.UnityOptionInt>(3))
        .set("_playerMaxHp", opt<com.tinylabproductions.TLPLib.unity_serialization.UnityOptionInt>(5));
      Assert.Equal(new WorldBinding.PlayerHp(3, F.some(5u)), wb.playerStartingHp.get);
      // Level 2 of the demo world renders its two achievements as the descriptions below.
      var a = wb.getAchievements(new LevelId("demo", new LevelNumber(2)));
      Assert.Equal(("Complete level in 1:30", "Do 2 Backflips"), (a.achievement1.description(), a.achievement2.description()));
      // One title and one text become the notification.
      var lists = new Assets.Code.Daily.NotificationTextsLists().set("titles", new List<string> { "T" }).set("texts", new List<string> { "X" });
      Assert.Equal(new com.tinylabproductions.TLPGame.LocalNotifications.NotificationTexts("T", "X"), wb.set("localNotificationTexts", lists).notificationTexts);
      // Each sprite field answers for its achievement type.
      var icons = ScriptableObject.CreateInstance<Assets.Code.Advanced.AchievementIcons>();
      icons.backFlip = sprite(); icons.star = sprite();
      Assert.Same(icons.backFlip, icons.iconByType(AT.BACKFLIPS));
      Assert.Same(icons.star, icons.iconByType(AT.STAR));
    }

    /// <summary>
    /// Bad values fall back: starting hp -4 logs an error and reads as 1 with no max, and an empty
    /// texts list logs "texts is empty" and gives the default title and text.
    /// </summary>
    [Fact]
    public void hp_below_one_raised_with_error_and_empty_notifications_give_defaults() {
      var wb = world().set("_playerStartingHp", opt<com.tinylabproductions.TLPLib.unity_serialization.UnityOptionInt>(-4));
      WorldBinding.PlayerHp hp = default;
      Assert.Contains("playerStartingHp for world is less than 1", errors(() => hp = wb.playerStartingHp.get));
      Assert.Equal(1u, hp.hp);
      Assert.True(hp.maxHP.isNone);
      wb.set("localNotificationTexts", new Assets.Code.Daily.NotificationTextsLists().set("titles", new List<string> { "T" }).set("texts", new List<string>()));
      com.tinylabproductions.TLPGame.LocalNotifications.NotificationTexts texts = null;
      Assert.Contains("texts is empty", errors(() => texts = wb.notificationTexts));
      Assert.Equal(("New world unlocked!", "Click on me and see it now."), (texts.title, texts.text));
      // Level 3 has no entry among world()'s two achievement entries; the level number reported
      // for it is pinned here.
      Assert.Equal(new LevelNumber(-2), wb.getAchievements(new LevelId("w1", new LevelNumber(3))).levelNumber);
    }

    /// <summary>
    /// The coin popup shows "+5", rises from (1,2,0) while fading, and ends at (1,9,0), 7 units up,
    /// with alpha 0.
    /// </summary>
    [Fact]
    public void coin_collected_rises_and_fades() {
      var a = Scene.add<CoinCollectedAnimation>("coin");
      var text = kid<Text>(a, "text");
      a.set("_text", text);
      // Amount 5 and duration 1; the built tween is played directly.
      a.showAnimation(new Vector3(1, 2, 0), 5, 1f).build().managed().play();
      Assert.Equal("+5", text.text);
      Host.steps(30);
      Assert.InRange(a.transform.position.y, 4, 8.9f);
      Assert.InRange(text.color.a, 0.05f, 0.95f);
      Host.steps(40);
      Assert.Equal(new Vector3(1, 9, 0), a.transform.position);
      Assert.Equal(0, text.color.a, 3);
    }
  }
}
