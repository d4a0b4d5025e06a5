// The demo scene, built in code as Unity would load it: objects, components, serialized fields, assets with blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.Currency;
using Assets.Code.Init;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.ScreenElements;
using Assets.Code.CarVisuals;
using Assets.Code.Cars.Customizable;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.unity_serialization;
using Assets.modules.puzzle;
using Assets.modules.code_events.Events;
using DG.Tweening;
using UnityEngine.Events;
using Code.Blocks;
using com.tinylabproductions.TLPGame.Purchases;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the whole demo scene by reflection: game objects, components, serialized fields and
/// assets are created and filled in code. The root stays inactive until the very end.
/// </summary>
public static class DemoScene {
  /// <summary>
  /// DeclaredOnly returns only the fields a type declares itself. That is why both field and wire
  /// walk BaseType level by level, so that private fields of base classes are also reached.
  /// </summary>
  const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

  /// <summary>
  /// Looks in the type first, then in each base type, and returns null once the chain runs out. set
  /// and get then throw on a null field, while upgradable uses ?. so that names the data type lacks
  /// are simply skipped.
  /// </summary>
  static FieldInfo field(Type t, string n) => t == null ? null : t.GetField(n, Fields) ?? field(t.BaseType, n);
  /// <summary>
  /// Returns the object it was given, so calls can be chained; the field is looked up on the
  /// object's runtime type, not on T.
  /// </summary>
  public static T set<T>(this T o, string n, object v) { field(o.GetType(), n).SetValue(o, v); return o; }
  public static A get<A>(this object o, string n) => (A) field(o.GetType(), n).GetValue(o);
  /// <summary>
  /// Builds an option value by writing its _isSome and _value fields directly, not by calling a
  /// constructor that takes the value.
  /// </summary>
  static O some<O>(object v) where O : new() => new O().set("_isSome", true).set("_value", v);
  static Sprite art() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

  /// <summary>
  /// Passing false to SetParent keeps the new object's local transform at identity, so each child
  /// starts at its parent's origin.
  /// </summary>
  static GameObject obj(string n, Transform parent, params Type[] components) {
    var g = new GameObject(n, components);
    g.transform.SetParent(parent, false);
    return g;
  }

  // The designer's wiring: each reference field left empty gets its own child object (a prefab for *Prefab
  // fields) or a new asset, wired the same way.
  static object wire(object o, Transform at, int depth = 0) {
    // The walk stops at Unity's own base classes and at ValueType, so only the game's fields are
    // touched. depth counts nested wiring: each component or struct wired inside another adds one,
    // and from depth 6 on nothing more is filled in.
    for (var t = o.GetType(); depth < 6 && t.Assembly != typeof(Object).Assembly && t != typeof(ValueType); t = t.BaseType)
      foreach (var f in t.GetFields(Fields).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)))) {
        Type ft = f.FieldType;
        // A serializable struct is wired field by field and then written back. GetValue hands out
        // a boxed copy, so without this SetValue the filled-in fields would be lost.
        if (ft.IsValueType && ft.IsDefined(typeof(SerializableAttribute)) && ft.Assembly != typeof(Object).Assembly)
          f.SetValue(o, wire(f.GetValue(o), at, depth + 1));
        else if (f.GetValue(o) != null || ft.IsAbstract) continue;
        else if (typeof(ScriptableObject).IsAssignableFrom(ft)) f.SetValue(o, ScriptableObject.CreateInstance(ft));
        else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) {
          // A field whose name contains "prefab" in any case gets its object from Host.prefab
          // under the field's name. Every other field gets a new child of at.
          var g = f.Name.ToLower().Contains("prefab") ? Host.prefab(f.Name) : obj(f.Name, at);
          // A GameObject field takes the object itself. A component field gets its component,
          // which is itself wired one level deeper under that object.
          f.SetValue(o, ft == typeof(GameObject) ? g : add(ft, g, depth + 1));
        }
      }
    return o;
  }

  /// <summary>
  /// An existing component of the type is reused rather than added a second time. Its own transform
  /// then becomes the parent of the children created for its fields.
  /// </summary>
  static object add(Type t, GameObject g, int depth = 0) => wire(g.GetComponent(t) ?? g.AddComponent(t), g.transform, depth);
  static T add<T>(string n, Transform parent) where T : Component => (T) add(typeof(T), obj(n, parent));
  /// <summary>
  /// Wires a component after some of its fields were set by hand, so only the fields still empty
  /// get filled.
  /// </summary>
  static T wired<T>(this T c) where T : Component => (T) wire(c, c.transform);

  static AudioSource sound(string n, Transform parent) {
    var source = add<AudioSource>(n, parent);
    // 3 × 44100 samples in one channel at 44100 Hz make a three-second clip that is not streamed.
    source.clip = AudioClip.Create(n, 3 * 44100, 1, 44100, false);
    return source;
  }

  // A designer's event: a UnityEvent wired in the inspector to a method of another object.
  static CodeEvent[] on(Transform at, UnityAction action) {
    // Each event gets its own child object. The listener is added to the UnityEvent in its _event
    // field, and the event is returned as a one-element array, the form the CodeEvent[] fields
    // take.
    var e = obj("event", at).AddComponent<UnityEventCodeEvent>();
    e.get<UnityEvent>("_event").AddListener(action);
    return new CodeEvent[] { e };
  }

  // An upgradable asset: initial data and three priced levels, each with its art and its level's multipliers.
  static ScriptableObject upgradable(Type u, string title) {
    var types = u.BaseType.GetGenericArguments();
    // Builds the data for one level; level 0 is the initial value. For example, level 2 gives a
    // mining speed of 3, an inventory size of 2, a car speed of 1.5 and a purchase price of 15,
    // and any of these fields the data type lacks is skipped.
    object data(int level) {
      var d = Activator.CreateInstance(types[0], true).set("_visual", art());
      field(types[0], "_miningSpeedMultiplier")?.SetValue(d, 1f + level);
      field(types[0], "_inventorySizeMultiplier")?.SetValue(d, 1f + level / 2f);
      field(types[0], "_carSpeed")?.SetValue(d, 1f + level / 4f);
      // The cast makes T object, so set changes and returns a single boxed instance. This matters
      // if Purchasable is a struct.
      field(types[0], "_purchasable")?.SetValue(d, ((object) new Purchasable()).set("_purchasePrice", 5 + 5 * level));
      return d;
    }
    // Three levels: index i holds data(i + 1) and a price of 10 × (i + 1), so the prices are 10,
    // 20 and 30.
    var levels = Array.CreateInstance(types[1], 3);
    for (var i = 0; i < 3; i++)
      levels.SetValue(Activator.CreateInstance(types[1], true).set("_data", data(i + 1)).set("_price", 10 * (i + 1)), i);
    var so = ScriptableObject.CreateInstance(u).set("_title", title).set("_description", "Upgrades the " + title)
      .set("_initialValue", data(0)).set("_levels", levels);
    so.name = title;
    return so;
  }

  // A block type with its base block prefab; mining it gives one block of the type.
  static BlockType blockType(string n, MiningTools.MiningTool tool, float hp) {
    var t = ScriptableObject.CreateInstance<BlockTypeReplaceable>();
    t.name = n;
    // The obtained block refers back to the new type, so mining a block yields a block of that
    // same type.
    var obtained = new BlockType.Mineable.ObtainableBlock().set("_blockType", t).set("_inventoryIsFullEffect", new UnityOptionBlockEffect());
    var mineable = new BlockType.Mineable(hp, some<BlockType.Mineable.UnityOptionObtainableBlock>(obtained), 1, tool, Color.white);
    // The base block is a Block on a prefab named after the type. Its _blockType points back at
    // the type, and add wires its remaining fields.
    return t.set("_UIRepresentation", art()).set("_mineable", some<BlockType.UnityOptionMineable>(mineable))
      .set("_baseBlock", ((Block) add(typeof(Block), Host.prefab(n))).set("_blockType", t));
  }

  /// <summary>
  /// The root is kept inactive while everything is built, so components added under it are enabled
  /// only after their fields are set.
  /// </summary>
  public static GameInit build() {
    var root = new GameObject("scene");
    root.SetActive(false);
    var scene = root.transform;
    BlockType dirt = blockType("dirt", MiningTools.MiningTool.Shovel, 0.5f), stone = blockType("stone", MiningTools.MiningTool.Pickaxe, 1);
    // Four blocks: dirt at cells (1,0) and (2,0), stone at (1,-1) and (2,-1), all created under
    // the scene root.
    foreach (var (type, x, y) in new[] { (dirt, 1, 0), (dirt, 2, 0), (stone, 1, -1), (stone, 2, -1) })
      Object.Instantiate(type.baseBlock, new Vector3(x, y, 0), Quaternion.identity, scene);

    var indicator = add<BlockActionIndicator>("actionIndicator", scene);
    var vfx = indicator.get<object>("whileMiningVfx");
    // The scale tween goes from 1 to 0.8 in x and y over 0.25 s.
    vfx.get<object>("_scaleTweenParameters").set("_startValue", Vector3.one).set("_endValue", new Vector3(0.8f, 0.8f, 1)).set("_duration", 0.25f);
    // The element type is taken from the array the indicator already holds, because it is not
    // named here. Index 0 binds dirt and index 1 binds stone.
    var bound = Array.CreateInstance(vfx.get<Array>("_blockBindingParameters").GetType().GetElementType(), 2);
    for (var i = 0; i < 2; i++) bound.SetValue(Activator.CreateInstance(bound.GetType().GetElementType(), true).set("_blockType", i == 0 ? dirt : stone), i);
    vfx.set("_blockBindingParameters", bound);
    // Each event calls Play on its own AudioSource, so the printouts can check isPlaying.
    indicator.set("onActionCompleted", on(indicator.transform, sound("minedSound", scene).Play))
      .set("onActionInterrupted", on(indicator.transform, sound("interruptedSound", scene).Play));

    var dialog = (BuyCoinsDialogBinding) add(typeof(BuyCoinsDialogBinding), Host.prefab("buyCoinsDialog"));
    dialog.set("_buyCoinsButtons", new List<BuyCoinsButton> { add<BuyCoinsButton>("coins100", dialog.transform), add<BuyCoinsButton>("coins550", dialog.transform) });
    dialog.set("closeButton", some<UnityOptionUIClickForwarder>(add<UIClickForwarder>("close", dialog.transform)));
    // Fills the dialog's existing free-coins option in place, with the freeCoins button, its box
    // object and 50.
    dialog.get<object>("freeCoinsOpt").set("_isSome", true).set("_value", new BuyCoinsDialogBinding.FreeCoinsBinding(
      add<UIClickForwarder>("freeCoins", dialog.transform), obj("freeCoinsBox", dialog.transform), 50));

    // The world's car: a prefab with two motor wheels and one part whose animation follows the left wheel.
    var car = Host.prefab("car");
    // Each call adds another WheelJoint2D to the car object and connects it, motor on, to a new
    // child body 0.5 below the car's centre.
    Rigidbody2D wheel(string n, float x) {
      var w = obj(n, car.transform).AddComponent<Rigidbody2D>();
      w.transform.localPosition = new Vector3(x, -0.5f, 0);
      var joint = car.AddComponent<WheelJoint2D>();
      joint.connectedBody = w;
      joint.useMotor = true;
      return w;
    }
    var body = car.AddComponent<Rigidbody2D>();
    var carBehaviour = car.AddComponent<Car>().set("_body", body).set("_leftWheel", wheel("left wheel", -1)).set("_rightWheel", wheel("right wheel", 1))
      .set("tiltStrength", 10f).set("maxTiltSpeed", 30f).set("loseWhenFlippedOver", true);
    var animation = add<CarAnimationWithSkeletonAnimation>("wheel animation", car.transform);
    animation.animatorSpeedRatio = 0.01f;
    add<CarPartSprites>("part", car.transform).set("carAnimations", new CarAnimationBase[] { animation });

    // The world: three advanced levels with their achievements, its level select and finished screens and its car.
    var world = obj("world", scene).AddComponent<WorldBinding>();
    // Scene names follow "demo Level n". The time achievement is 30 + 30 × level, so 60 for level
    // 1 and 90 for level 2.
    WorldBinding.LevelAchievments achievements(int level, WorldBinding.AchievementType type, int value) => new WorldBinding.LevelAchievments {
      sceneRef = new RuntimeSceneRef().set("_sceneName", $"demo Level {level}"),
      achievement1 = new WorldBinding.Achievment { type = WorldBinding.AchievementType.TIME, value = 30 + 30 * level },
      achievement2 = new WorldBinding.Achievment { type = type, value = value }
    };
    var levelSelect = Host.prefab("levelSelect").AddComponent<LevelSelectScreenAdvanced>();
    // Three buttons named "level 1" to "level 3"; Flow.playLevel picks one by index number − 1.
    var levelButtons = Enumerable.Range(1, 3).Select(i => add<UIClickForwarder>("level " + i, levelSelect.transform)).ToArray();
    levelSelect.set("levelSelectPanel", obj("levels", levelSelect.transform).AddComponent<LevelSelectPanelBase>()
      .set("_world", world).set("_levelButtons", levelButtons)).wired();
    // The finished screen's won buttons lie under its won object, the lost ones under its lost object.
    var finished = (LevelFinishedScreenAdvanced) add(typeof(LevelFinishedScreenAdvanced), Host.prefab("levelFinished"));
    // Names ending in "Lose" go under lostGO and all others, including next, go under wonGO.
    // Showing either object then shows only its own buttons.
    foreach (var n in new[] { "restartOnWin", "homeOnWin", "next", "continueOnWin", "restartOnLose", "homeOnLose", "continueOnLose" })
      finished.get<Component>(n).transform.SetParent(finished.get<GameObject>(n.EndsWith("Lose") ? "lostGO" : "wonGO").transform, false);
    // wired runs after the hand-set fields, so it fills only what is left, such as the level
    // select's panels that Flow reads later.
    world.set("_prefix", "demo").set("_numberOfLevels", 3).set("_advancedMode", true).set("_carPhysics", carBehaviour)
      .set("_levelSelectScreenPrefab", levelSelect)
      .set("_finishScreenPrefab", finished)
      .set("achievements", new List<WorldBinding.LevelAchievments> {
        achievements(1, WorldBinding.AchievementType.STAR, 0), achievements(2, WorldBinding.AchievementType.BACKFLIPS, 2)
      }).wired();

    // The level's items: the level is won when every one of them is gone.
    var items = Host.prefab("levelItems").AddComponent<ItemsToCollect>();
    items.set("_list", new[] { obj("star", items.transform), obj("coin", items.transform) })
      .set("_onComplete", on(items.transform, sound("fanfare", scene).Play));

    var start = obj("startScreen", scene).AddComponent<StartScreen>()
      .set("promoGamePlaces", new List<Transform> { obj("promo 1", scene).transform, obj("promo 2", scene).transform }).wired();
    // A 2x2 puzzle of a 4x4 texture with a seed, and a stream that spawns a dirt block every 2 seconds.
    var puzzle = ScriptableObject.CreateInstance<PuzzleBox>();
    // A 4×4 texture split into 2 columns and 2 rows gives parts of 2×2 pixels each.
    puzzle.texture = new Texture2D(4, 4);
    puzzle.puzzleColumnCount = puzzle.puzzleRowCount = 2;
    puzzle.puzzleWorldHeight = 2;
    puzzle.set("_seed", some<UnityOptionULong>(7UL));
    var part = Host.prefab("puzzlePart", typeof(RectTransform)).AddComponent<DraggablePuzzlePart>();
    // The renderer is set to a MeshRenderer on the part's own object before wiring, so wire does
    // not create a separate child for it.
    part.set("_renderer", part.gameObject.AddComponent<MeshRenderer>()).wired();
    // set returns the BlockStream, so the position is set on its transform: (6,0), where Program
    // counts what it has spawned.
    obj("stream", scene).AddComponent<BlockStream>().set("spawn", dirt.baseBlock).set("_spawnTime", 2f).transform.position = new Vector3(6, 0, 0);

    // wire leaves array fields null, so the empty animation array has to be set by hand.
    var buyBox = obj("buyBoxButton", scene).AddComponent<BuyBoxButton>().set("enabledBoxAnimations", new DOTweenAnimation[0]).wired();

    // GameInit is never passed to wire, so every field it needs is set in this loop or in the
    // chain below.
    var init = obj("game", scene).AddComponent<GameInit>();
    foreach (var f in typeof(GameInit).GetFields(Fields)) {
      // Each field whose type derives directly from UpgradableSO<,> gets an asset titled with the
      // field's name. Each BlockType field gets a craftable type named the same way.
      if (f.FieldType.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(UpgradableSO<,>))
        f.SetValue(init, upgradable(f.FieldType, f.Name));
      else if (f.FieldType == typeof(BlockType)) {
        var consumable = ScriptableObject.CreateInstance<BlockTypeCraftable>();
        consumable.name = f.Name;
        f.SetValue(init, consumable);
      }
    }
    // The config is read from beside the executable; File.ReadAllText throws if the file is not
    // there.
    var config = Path.Combine(AppContext.BaseDirectory, "advanced-config.json");
    init.set("startingCoins", 100).set("config", new TextAsset(File.ReadAllText(config)))
      .set("coinsIAPs", new[] { new VirtualCurrencyIAP("coins100", 99, 100), new VirtualCurrencyIAP("coins550", 399, 500, 50) })
      .set("fuelRefillIAP", new PermanentIAP("fuel_refill", 99, "Fuel refill"))
      .set("gameCamera", add<Camera>("gameCamera", scene)).set("grid", add<BlockGridManager>("grid", scene))
      .set("inventory", add<BlockInventory>("inventory", scene)).set("actionIndicator", indicator)
      .set("playScreen", add<PlayScreen>("playScreen", scene)).set("pausePanel", add<MinecraftPausePanelBinding>("pausePanel", scene))
      .set("buyCoinsDialogPrefab", dialog).set("carStartPoint", obj("carStart", scene).transform).set("levelItemsPrefab", items)
      .set("world", world).set("startScreen", start).set("noAdsScreen", add<NoAdsScreen>("noAdsScreen", scene))
      .set("noAdsIAP", new PermanentIAP("no_ads", 299, "No ads")).set("backButton", add<BackButton>("backButton", scene))
      .set("buyCoinsScreen", add<BuyCoinsScreen>("buyCoinsScreen", scene)).set("coinsView", add<GameCoinsView>("coinsView", scene))
      .set("showCoinsPlusIcon", true).set("buyBoxButton", buyBox).set("lotteryBoxPrice", 150).set("canvasCamera", add<Camera>("canvasCamera", scene))
      .set("puzzle", puzzle).set("puzzlePartPrefab", part)
      .set("puzzleZone", obj("puzzleZone", scene, typeof(RectTransform)).transform)
      .set("xPromoGames", new[] { new GameInit.XPromoGame { url = "https://example.com/other-game", icon = new Texture2D(1, 1) } });
    // The car start point is moved after the chain because set returns the GameInit, not the
    // Transform.
    init.get<Transform>("carStartPoint").position = new Vector3(0, -5, 0);
    // Activating the root runs OnEnable throughout the scene. Blocks and the grid register with
    // each other whichever of them is enabled first.
    root.SetActive(true);
    return init;
  }
}
