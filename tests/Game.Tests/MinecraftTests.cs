// Tests of the Minecraft mode: inventory, upgrades, upgrade shop, mining indicator, consumables, placing tutorial, level objects, checks.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Assets.Blocks.ConsumableItems;
using Assets.Code.Blocks;
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Events;
using Assets.modules.code_events.Events;
using Code.Blocks;
using Code.Blocks.ConsumableItems;
using Code.Blocks.MinecraftUpgradables;
using com.tinylabproductions.TLPGame.AdNetworks;
using com.tinylabproductions.TLPGame.Purchases;
using com.tinylabproductions.TLPGame.tlpiab;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Components.sorting_layer;
using com.tinylabproductions.TLPLib.Components.Swiping;
using com.tinylabproductions.TLPLib.Components.ui;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  /// <summary>
  /// Counts calls to inc; evs hands one out per code event so tests can read how often a component
  /// fired it.
  /// </summary>
  public class Counter { public int n; public void inc() => n++; }

  /// <summary>
  /// xUnit makes a new instance per [Fact], so each test starts from a reset scene with empty ups
  /// and consumableTypes maps.
  /// </summary>
  public class MinecraftTests {
    public MinecraftTests() => Scene.reset();

    /// <summary>
    /// Private instance fields, used to find the _purchasable field on data types and the block
    /// binding parameters on the indicator's mining effect.
    /// </summary>
    const System.Reflection.BindingFlags Priv = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

    /// <summary>
    /// Named 1×1 sprite; each call gives a new instance, so Assert.Same can tell level visuals
    /// apart.
    /// </summary>
    static Sprite spr(string n) {
      var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
      s.name = n;
      return s;
    }

    /// <summary>
    /// One-element CodeEvent array whose event increments a new Counter, handed back through c.
    /// </summary>
    static CodeEvent[] evs(out Counter c) => new[] { Scene.ev((c = new Counter()).inc) };

    /// <summary>
    /// Returns all console output written while a runs, restoring the previous writer even if a
    /// throws.
    /// </summary>
    static string logged(Action a) {
      var w = new StringWriter();
      var o = Console.Out;
      Console.SetOut(w);
      try { a(); } finally { Console.SetOut(o); }
      return w.ToString();
    }

    // An upgradable asset: initial data and n levels priced 10, 20, ...; each data has its own sprite (and purchase price 5 + level).
    static U upg<U>(int n = 2) where U : ScriptableObject {
      // U's direct base type is generic over the data type (args[0]) and the level type (args[1]);
      // both are created by reflection, non-public constructors included.
      var args = typeof(U).BaseType.GetGenericArguments();
      object data(int i) {
        var d = Activator.CreateInstance(args[0], true).set("_visual", spr($"{typeof(U).Name}{i}"));
        // Only data types that declare a private _purchasable field get one, priced 5 + i: 5 for
        // the initial data, 6 and 7 for the two levels by default.
        return args[0].GetField("_purchasable", Priv) == null ? d : d.set("_purchasable", ((object) new Purchasable()).set("_purchasePrice", 5 + i));
      }
      var levels = Array.CreateInstance(args[1], n);
      // Level index i holds data number i + 1, because data(0) is the initial value.
      for (var i = 0; i < n; i++) levels.SetValue(Activator.CreateInstance(args[1], true).set("_data", data(i + 1)).set("_price", 10 * (i + 1)), i);
      return ScriptableObject.CreateInstance<U>().set("_title", typeof(U).Name).set("_description", "about " + typeof(U).Name)
        .set("_initialValue", data(0)).set("_levels", levels);
    }

    readonly Dictionary<Type, ScriptableObject> ups = new Dictionary<Type, ScriptableObject>();
    /// <summary>
    /// Builds each upgradable type once per test, so edits a test makes through up&lt;U&gt;()
    /// before models() are the ones the models read.
    /// </summary>
    U up<U>() where U : ScriptableObject => (U) (ups.TryGetValue(typeof(U), out var u) ? u : ups[typeof(U)] = upg<U>());

    static T btype<T>(string n) where T : BlockType {
      var t = ScriptableObject.CreateInstance<T>();
      t.name = n;
      return t;
    }

    /// <summary>
    /// Filled by models(): maps each consumable upgradable type to the craftable block type paired
    /// with it, so tests can check what a purchase yields.
    /// </summary>
    readonly Dictionary<Type, BlockType> consumableTypes = new Dictionary<Type, BlockType>();
    /// <summary>
    /// Eight tools first, in the order the tools list shows them, then eleven consumables as pairs
    /// of upgradable and a new craftable block type named after the upgradable; a second call makes
    /// new block types and replaces the map entries.
    /// </summary>
    MinecraftUpgradeModels models() {
      MinecraftUpgradeModels.Pair<U> p<U>() where U : ScriptableObject =>
        MinecraftUpgradeModels.Pair.a(up<U>(), consumableTypes[typeof(U)] = btype<BlockTypeCraftable>(typeof(U).Name));
      return new MinecraftUpgradeModels(
        up<UpgradableBackpack>(), up<UpgradableCarSpeed>(), up<UpgradableCarJumpHeight>(), up<UpgradablePickaxe>(),
        up<UpgradableAxe>(), up<UpgradableShovel>(), up<UpgradableWaterBucket>(), up<UpgradableLavaBucket>(),
        p<UpgradableTnt>(), p<UpgradableNuke>(), p<UpgradableWaterBomb>(), p<UpgradableLavaBomb>(), p<UpgradableGoldenDuck>(),
        p<UpgradableCreatureSpawner>(), p<UpgradableRocket>(), p<UpgradableDrill>(), p<UpgradableSponge>(),
        p<UpgradableTurret>(), p<UpgradableLaser>()
      );
    }

    /// <summary>
    /// Clicks by calling the component's UIClickForwarder directly; without a forwarder
    /// GetComponent gives null and the call throws.
    /// </summary>
    static void click(Component c) => c.GetComponent<UIClickForwarder>().OnPointerClick(new PointerEventData());

    static T child<T>(Component parent, string n) where T : Component => Scene.add<T>(n, parent.transform);
    static Transform node(Component parent, string n) {
      // Bare child with worldPositionStays false, so it sits at the parent's origin.
      var t = new GameObject(n).transform;
      t.SetParent(parent.transform, false);
      return t;
    }

    // A toggle with its click forwarder and on/off objects, under a parent.
    static ToggleBinding toggle(Component parent, string n) {
      var t = child<ToggleBinding>(parent, n);
      return t.set("_clickForwarder", t.gameObject.AddComponent<UIClickForwarder>())
        .set("_enabled", node(t, "on").gameObject).set("_disabled", node(t, "off").gameObject);
    }

    /// <summary>
    /// A toggle counts as on only when its on object is active and its off object inactive.
    /// </summary>
    static bool on(ToggleBinding t) => t.get<GameObject>("_enabled").activeSelf && !t.get<GameObject>("_disabled").activeSelf;

    // A block of a type at a grid position, with a child sprite; it takes its cell in the enabled grids.
    static T block<T>(BlockType type, float x, float y) where T : Block {
      // Unity's bool conversion of the type falls back to T's name when the type is null, as for
      // the spawner block.
      var go = new GameObject(type ? type.name : typeof(T).Name);
      go.transform.position = new Vector3(x, y, 0);
      var b = go.AddComponent<T>();
      // _spritesParent is the child that the effects below scale and move.
      return b.set("_blockType", type).set("_spritesParent", node(b, "sprite"));
    }

    /// <summary>
    /// Observer that keeps every pushed value in order.
    /// </summary>
    class Pushed<A> : com.tinylabproductions.TLPLib.Reactive.IObserver<A> {
      public readonly List<A> list = new List<A>();
      public void push(A a) => list.Add(a);
    }

    /// <summary>
    /// The inventory makes a slot per block type, shows a full count as "max", selects the newest
    /// type, dims slots while disabled, and drops a slot whose count runs out.
    /// </summary>
    [Fact]
    public void inventory_adds_consumes_selects_and_dims() {
      var slot = Scene.prefab<BlockInventorySlot>("slot");
      slot.set("blockRepresentation", slot.gameObject.AddComponent<Image>()).set("blockCountText", child<Text>(slot, "count"))
        .set("clickForwarder", slot.gameObject.AddComponent<UIClickForwarder>()).set("_border", toggle(slot, "border"));
      var inv = Scene.add<BlockInventory>();
      T c<T>(string n) where T : Component => child<T>(inv, n);
      inv.set("slotCarousel", c<BlockInventoryCarousel>("carousel")).set("swipe", c<SwipeMonoBehaviour>("swipe"))
        .set("nextCarouselPage", c<UIClickForwarder>("next")).set("previousCarouselPage", c<UIClickForwarder>("prev"))
        .set("nextCarouselPageVisual", c<Image>("nextV")).set("previousCarouselPageVisual", c<Image>("prevV"))
        .set("nextCarouselPageDownScale", c<UIDownScale>("nextD")).set("previousCarouselPageDownScale", c<UIDownScale>("prevD"))
        .set("slotPrefab", slot);
      // dirt holds at most 5; stone's max comes from stoneMax, which starts at 9.
      var dirt = btype<BlockTypeReplaceable>("dirt").set("_maxSizeInInventory", 5u).set("_UIRepresentation", spr("dirt"));
      var stone = btype<BlockTypeCraftable>("stone");
      var enabled = RxRef.a(true);
      var stoneMax = RxRef.a(9u);
      // The max-size function gives stone the reactive stoneMax and every other type a fixed ref
      // of its own maxSizeInInventory.
      var init = new BlockInventory.Init(inv, enabled, t => t == stone ? stoneMax : RxRef.a(t.maxSizeInInventory));
      BlockInventorySlot view(BlockType t) => init.blocksOwned[t].slotView;
      string text(BlockType t) => view(t).GetComponentInChildren<Text>().text;

      // 3 of 5 shows "3"; 2 more reach 5 and show "max".
      init.addBlocks(dirt, 3);
      Assert.Equal("3", text(dirt));
      Assert.Same(dirt.UIRepresentation, view(dirt).GetComponent<Image>().sprite);
      init.addBlocks(dirt, 2);
      Assert.Equal("max", text(dirt));
      // Stone adds a second carousel element and becomes the selected type.
      init.addBlocks(stone, 4);
      Assert.Equal(("max", "4", 2), (text(dirt), text(stone), inv.get<BlockInventoryCarousel>("slotCarousel").elementsCount));
      Assert.Equal(stone, init.currentlySelectedBlockType.value.__unsafeGetValue);

      // Clicking dirt's slot selects it and moves the border toggle to it.
      click(view(dirt));
      Assert.Equal(dirt, init.currentlySelectedBlockType.value.__unsafeGetValue);
      Assert.True(on(view(dirt).border) && !on(view(stone).border));

      // 5 - 1 = 4 dirt shows "4".
      init.consumeBlocks(dirt, 1);
      Assert.Equal(("4", 4u), (text(dirt), init.amountOfBlocks(dirt)));
      // Disabling halves the alpha of both the count text and the slot image.
      enabled.value = false;
      Assert.Equal(0.5f, view(dirt).GetComponentInChildren<Text>().color.a);
      Assert.Equal(0.5f, view(dirt).GetComponent<Image>().color.a);

      // Consuming more than held removes the slot; nothing is left.
      var stoneSlot = view(stone);
      // Kept to check after its slot is gone.
      var stoneText = stoneSlot.GetComponentInChildren<Text>();
      init.consumeBlocks(stone, 9);
      // One step lets the slot's removal go through before it is checked.
      Host.step();
      Assert.False(stoneSlot);
      Assert.Equal((0u, 1), (init.amountOfBlocks(stone), inv.get<BlockInventoryCarousel>("slotCarousel").elementsCount));
      // The removed slot no longer follows its type's max size.
      stoneMax.value = 4;
      // It still reads "4" from before the removal, although 4 is now stone's max and a live slot
      // would read "max".
      Assert.Equal("4", stoneText.text);
    }

    /// <summary>
    /// Upgrades move a model to the next level's data and price, are kept in player prefs, and the
    /// spawner's roster grows by the creature each level adds.
    /// </summary>
    [Fact]
    public void upgrade_models_level_up_keep_level_and_build_tools_purchasables_and_roster() {
      // Three creature prefabs: creature0 on the spawner's initial data, creature1 and creature2
      // on its two levels.
      var creatures = new[] { 0, 1, 2 }.Select(i => Scene.prefab<Creature>("creature" + i)).ToArray();
      var spawner = up<UpgradableCreatureSpawner>();
      spawner.initialValue.set("_creatureAddedToSpawnRoster", creatures[0]);
      for (var i = 0; i < 2; i++) spawner.levels[i].data.set("_creatureAddedToSpawnRoster", creatures[i + 1]);
      var m = models();
      var pick = up<UpgradablePickaxe>();

      // Index 0 holds the initial data and the next price is 10, the first level's price; after
      // one upgrade index 1 holds levels[0].data and the next price is 20.
      var lvl = m.pickaxe.currentLevel.value;
      Assert.Equal((0, pick.initialValue, 10), (lvl.levelIndex, lvl.data, lvl.nextLevelPrice.__unsafeGetValue));
      m.pickaxe.upgrade();
      lvl = m.pickaxe.currentLevel.value;
      Assert.Equal((1, pick.levels[0].data, 20), (lvl.levelIndex, lvl.data, lvl.nextLevelPrice.__unsafeGetValue));
      // Kept in player prefs: a new model of the asset starts at level 1; the generic tool shares the level.
      Assert.Equal(1, UpgradeModel.a(pick).currentLevel.value.levelIndex);
      // tools[3] is the pickaxe, in the tools order checked just below.
      Assert.Equal(1, m.tools[3].currentLevel.value.levelIndex);
      Assert.Same(pick.levels[0].data, m.tools[3].currentLevel.value.data);

      Assert.Equal(
        new[] { "UpgradableBackpack", "UpgradableCarSpeed", "UpgradableCarJumpHeight", "UpgradablePickaxe", "UpgradableAxe", "UpgradableShovel", "UpgradableWaterBucket", "UpgradableLavaBucket" },
        m.tools.Select(t => t.upgradable.title));
      // Eleven consumables; each maps to a block type named after its upgradable's title, since
      // btype and the title both use the type name.
      Assert.Equal(11, m.purchasables.Count);
      foreach (var kv in m.purchasables) Assert.Equal(kv.Key.upgradable.title, kv.Value.name);

      // At level 0 the roster is the initial creature; one upgrade adds creature1.
      Assert.Equal(creatures.Take(1), m.creatureSpawnRoster.value.a);
      m.creatureSpawner.upgrade();
      Assert.Equal(creatures.Take(2), m.creatureSpawnRoster.value.a);
    }

    /// <summary>
    /// Two levels exist, so two upgrades reach index 2 with no next price; a third only logs and
    /// keeps index 2 with the last level's data.
    /// </summary>
    [Fact]
    public void upgrading_past_the_last_level_logs_an_error_and_stays() {
      var m = models();
      m.turret.upgrade();
      m.turret.upgrade();
      Assert.True(m.turret.currentLevel.value.nextLevelPrice.isNone);
      Assert.Contains("only 2 upgrades are available", logged(m.turret.upgrade));
      Assert.Equal(2, m.turret.currentLevel.value.levelIndex);
      Assert.Same(up<UpgradableTurret>().levels[1].data, m.turret.currentLevel.value.data);
    }

    /// <summary>
    /// The pause panel's shop: selecting an upgradable fills the detail texts, upgrading pays the
    /// price, too few coins switch to the shop tab, buying a consumable pays its price and reports
    /// the model, and the coins dialog's purchase callback tweens the shown coins.
    /// </summary>
    [Fact]
    public void shop_selects_upgrades_purchases_switches_tabs_and_tweens_coins() {
      // Icon prefab with its image, two outlines, click forwarder, down-scale and sorting
      // references; the shop makes one copy per tool and per consumable.
      var icon = Scene.prefab<MinecraftUpgradeBinding>("icon");
      icon.gameObject.AddComponent<Canvas>();
      SortingLayerReference sorting(string n) { var r = ScriptableObject.CreateInstance<SortingLayerReference>(); r.sortingLayerName = n; return r; }
      icon.set("_itemImage", icon.gameObject.AddComponent<Image>()).set("roundBorder", child<SuperOutline>(icon, "round"))
        .set("squareBorder", child<SuperOutline>(icon, "square")).set("_clickForwarder", icon.gameObject.AddComponent<UIClickForwarder>())
        .set("uiDownScale", icon.gameObject.AddComponent<UIDownScale>()).set("canvasSortingLayer", icon.gameObject.AddComponent<CanvasSortingLayer>())
        .set("defaultSorting", sorting("default")).set("selectedSorting", sorting("selected"));
      var panel = Scene.add<MinecraftPausePanelBinding>();
      var shop = child<MinecraftUpgradesAndConsumablesBinding>(panel, "shop");
      var sel = child<SelectedUpgradableBinding>(shop, "selected");
      Text text(Component parent, string n) => child<Text>(parent, n);
      sel.set("selectedItemName", text(sel, "name")).set("selectedItemDescription", text(sel, "desc")).set("selectedItemLevelNumber", text(sel, "level"))
        .set("upgradeText", text(sel, "upgrade")).set("selectedItemImage", child<Image>(sel, "image"))
        .set("selectedItemProgressionSlider", child<Image>(sel, "slider")).set("border", child<SuperOutline>(sel, "border"));
      shop.set("upgradeBindingPrefab", icon).set("toolsGridLayout", node(shop, "tools")).set("purchasablesGridLayout", node(shop, "items"))
        .set("upgradePrice", text(shop, "upPrice")).set("purchasePrice", text(shop, "buyPrice"))
        .set("upgradeClickForwarder", child<UIClickForwarder>(shop, "up")).set("purchaseClickForwarder", child<UIClickForwarder>(shop, "buy"))
        .set("upgradeDownScale", child<UIDownScale>(shop, "upScale")).set("selectedUpgradableBinding", sel);
      // Each tab is a header toggle plus a panel object.
      MinecraftPausePanelBinding.Tab tab(string n) => new MinecraftPausePanelBinding.Tab(toggle(panel, n), node(panel, n + "Panel").gameObject);
      var colors = ScriptableObject.CreateInstance<MinecraftColorsSO>();
      var (tools, items, settings) = (tab("tools"), tab("items"), tab("settings"));
      panel.set("_pausePanelBinding", child<PausePanelBinding>(panel, "pause")).set("minecraftUpgradesAndConsumablesBinding", shop)
        .set("toolsTab", tools).set("shopTab", items).set("settingsTab", settings).set("noAds", child<UIClickForwarder>(panel, "noAds"))
        .set("minecraftColors", colors);

      var m = models();
      var coins = new GameCoinsModel(25);
      var noAds = RxRef.a(false);
      var events = new Pushed<ScreenEvent>();
      Action<VirtualCurrencyIAP> bought = null;
      // The dialog factory records onBought so the test can call it later; the dialog gets futures
      // whose callbacks are never run, so store and ads stay pending, and no IAB.
      var init = new MinecraftPausePanelBinding.Init(panel, m, null, (screen, parent, onBought) => {
        bought = onBought;
        return new BuyCoinsDialogBinding.Init(child<BuyCoinsDialogBinding>(parent, "dialog"), screen, Future<ITLPSupportedIAB>.async(_ => { }),
          ImmutableList<VirtualCurrencyIAP>.Empty, new Subject<Assets.Code.Init.PurchasesInitPartFKRs.BuyingCoins>(), onBought,
          RxRef.a(false), Future<TLPAds>.async(_ => { }), coins);
      }, coins, noAds, events, Option<ITLPIAB>.None);
      // Collects each consumable model the panel reports as purchased.
      var consumables = new Pushed<UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>>();
      init.purchasedConsumable.subscribe(panel.gameObject, consumables.push);
      string shown(string n) => sel.get<Text>(n).text;
      bool active(MinecraftPausePanelBinding.Tab t) => on(t.header) && t.panel.activeSelf;
      Component tool(int i) => shop.get<Transform>("toolsGridLayout").GetChild(i);

      // 8 tool icons and 11 consumable icons; the tools tab opens first with the backpack selected
      // at level "01" and upgrade price "10", and the purchase button is hidden for a tool.
      Assert.Equal((8, 11), (shop.get<Transform>("toolsGridLayout").childCount, shop.get<Transform>("purchasablesGridLayout").childCount));
      Assert.True(active(tools) && !active(items) && !active(settings));
      Assert.Equal(("UpgradableBackpack", "01", "10"), (shown("selectedItemName"), shown("selectedItemLevelNumber"), shop.get<Text>("upgradePrice").text));
      Assert.False(shop.get<UIClickForwarder>("purchaseClickForwarder").gameObject.activeSelf);

      // Selecting the pickaxe shows its title, description and current visual, scales its icon to
      // 1.1 and colours its round outline; other icons stay at scale 1.
      click(tool(3));
      var pick = up<UpgradablePickaxe>();
      Assert.Equal(("UpgradablePickaxe", "about UpgradablePickaxe"), (shown("selectedItemName"), shown("selectedItemDescription")));
      Assert.Same(pick.initialValue.visual, sel.get<Image>("selectedItemImage").sprite);
      Assert.Equal((1.1f, colors.selectedUpgrade), (tool(3).transform.localScale.x, tool(3).GetComponent<MinecraftUpgradeBinding>().get<SuperOutline>("roundBorder").effectColor));
      Assert.Equal(1f, tool(0).transform.localScale.x);

      // Upgrading pays 10 of 25, leaving 15; the level reads "02", the next price "20", and the
      // icon and border follow level 1.
      click(shop.get<UIClickForwarder>("upgradeClickForwarder"));
      Assert.Equal((15, "02", "20"), (coins.coins, shown("selectedItemLevelNumber"), shop.get<Text>("upgradePrice").text));
      Assert.Equal(colors.upgradeLevel1, sel.get<SuperOutline>("border").effectColor);
      Assert.Same(pick.levels[0].data.visual, tool(3).GetComponent<Image>().sprite);
      // Too few coins: no upgrade, the shop tab opens.
      click(shop.get<UIClickForwarder>("upgradeClickForwarder"));
      Assert.Equal((15, "02"), (coins.coins, shown("selectedItemLevelNumber")));
      Assert.True(active(items) && !active(tools));
      // With 100 coins the 20 is paid, leaving 80, and the last level shows "Max", "Max Level" in
      // place of a price and the upgrade text hidden.
      coins.coins = 100;
      click(shop.get<UIClickForwarder>("upgradeClickForwarder"));
      Assert.Equal((80, "Max", "Max Level", false), (coins.coins, shown("selectedItemLevelNumber"), shop.get<Text>("upgradePrice").text, sel.get<Text>("upgradeText").gameObject.activeSelf));

      // The first consumable is TNT at its initial data's price of 5, and the purchase button
      // shows.
      click(shop.get<Transform>("purchasablesGridLayout").GetChild(0));
      Assert.Equal(("UpgradableTnt", "5", true), (shown("selectedItemName"), shop.get<Text>("purchasePrice").text, shop.get<UIClickForwarder>("purchaseClickForwarder").gameObject.activeSelf));
      // 80 - 5 = 75; the one reported model maps to TNT's block type.
      click(shop.get<UIClickForwarder>("purchaseClickForwarder"));
      Assert.Equal(75, coins.coins);
      Assert.Equal(consumableTypes[typeof(UpgradableTnt)], m.purchasables[consumables.list.Single()]);

      // The settings tab shows alone; the no-ads button stays hidden while noAds is false and,
      // once it is true, its click pushes one NoAds event.
      click(settings.header);
      Assert.True(active(settings) && !active(items) && !active(tools));
      Assert.False(panel.get<UIClickForwarder>("noAds").gameObject.activeSelf);
      noAds.value = true;
      click(panel.get<UIClickForwarder>("noAds"));
      Assert.Same(ScreenEventNoAdsClicked.instance, events.list.Single());

      // Saved coins jump to 175 and the stored onBought, called with null, makes the shown coins
      // climb: between 100 and 150 after 30 steps, 175 after 32 more.
      coins.savedCoins = 175;
      bought(null);
      Host.steps(30);
      Assert.InRange(coins.viewCoins, 100, 150);
      Host.steps(32);
      Assert.Equal(175, coins.viewCoins);
    }

    /// <summary>
    /// The mining indicator fires its start, completion, cancel, invalid and interrupt events,
    /// fills and fades its image, scales the mined block's sprite and swings the active tool's
    /// effect, whose sprite follows the tool's upgrade level.
    /// </summary>
    [Fact]
    public void mining_indicator_fires_events_fills_fades_and_swings_the_tool() {
      var prefab = Scene.prefab<BlockActionIndicator>("indicator");
      var image = child<Image>(prefab, "fill");
      var dirt = btype<BlockTypeReplaceable>("dirt");
      // The effect's settings are private nested types reached by reflection: a scale tween from 1
      // to (2,2,1) over 0.5 s and one binding for dirt with an impact event and a particle system.
      var vfx = prefab.get<object>("whileMiningVfx");
      vfx.get<object>("_scaleTweenParameters").set("_startValue", Vector3.one).set("_endValue", new Vector3(2, 2, 1)).set("_duration", 0.5f);
      var binding = vfx.GetType().GetField("_blockBindingParameters", Priv).FieldType.GetElementType();
      var bindings = Array.CreateInstance(binding, 1);
      var particles = Scene.add<ParticleSystem>();
      bindings.SetValue(Activator.CreateInstance(binding).set("_blockType", dirt).set("_onImpact", evs(out var impact)).set("_particles", new[] { particles }), 0);
      vfx.set("_blockBindingParameters", bindings);
      var (starts, stops) = (new Counter[5], new Counter[5]);
      // One effect per tool, each rotating its tool node to z 90 and firing its own start and stop
      // events, stored in the prefab field of the same name.
      var fx = new[] { "pickaxe", "axe", "shovel", "waterBucket", "lavaBucket" }.Select((n, i) => {
        var e = Scene.add<VisualMineEffect>(n);
        e.get<object>("_toolRotateTweenParameters").set("_targets", new[] { node(e, "tool") }).set("_endValue", new Vector3(0, 0, 90));
        prefab.set(n, e);
        return e.set("_spriteRenderer", e.gameObject.AddComponent<SpriteRenderer>()).set("_onStart", evs(out starts[i])).set("_onStop", evs(out stops[i]));
      }).ToArray();
      prefab.set("breakingIndicatorGameObject", image.gameObject).set("breakingIndicatorImage", image)
        .set("onActionStart", evs(out var start)).set("onActionCompleted", evs(out var completed)).set("onActionCancelled", evs(out var cancelled))
        .set("onActionInvalid", evs(out var invalid)).set("onActionInterrupted", evs(out var interrupted));
      // Instantiate copies the prefab with its children, so the fill image is read from the copy;
      // the tool effects are separate scene objects, and the copy's references still point at
      // them, so fx[i] are the effects the copy drives.
      var ind = UnityEngine.Object.Instantiate(prefab);
      var fill = ind.get<Image>("breakingIndicatorImage");
      Assert.False(fill.gameObject.activeSelf);
      var m = models();
      var init = new BlockActionIndicator.Init(ind, m);
      // Each effect's sprite follows its tool's current level: the pickaxe's initial data, and the
      // axe's level 1 data right after its upgrade.
      Assert.Same(up<UpgradablePickaxe>().initialValue.visual, fx[0].spriteRenderer.sprite);
      m.axe.upgrade();
      Assert.Same(up<UpgradableAxe>().levels[0].data.visual, fx[1].spriteRenderer.sprite);

      // Starting shows the fill at 0 and fires both the indicator's start and the pickaxe effect's
      // start.
      init.startBreakingIndicator();
      init.invokeStart(MiningTools.MiningTool.Pickaxe);
      Assert.Equal((true, 0f, 1, 1), (fill.gameObject.activeSelf, fill.fillAmount, start.n, starts[0].n));
      init.updatePercentage(new Percentage(0.4f));
      Assert.Equal(0.4f, fill.fillAmount);
      var b = block<Block>(dirt, 0, 0);
      // While mining, the block's sprite scales up (1.3 to 1.5 after 12 steps) and the tool swings
      // toward 90; the impact event and particles come 4 steps later.
      init.startMiningVFX(b, MiningTools.MiningTool.Pickaxe);
      Host.steps(12);
      Assert.InRange(b.spritesParent.localScale.x, 1.3f, 1.5f);
      Assert.InRange(fx[0].toolRotateTweenParameters.targets[0].localEulerAngles.z, 60f, 85f);
      Assert.Equal(0, impact.n);
      Host.steps(4);
      Assert.True(impact.n == 1 && particles.isPlaying);
      // Completion fires completed and the pickaxe stop, hides the fill and returns the sprite
      // scale to 1.
      init.invokeCompletion(BlockActionIndicator.CompletionState.Completed);
      Host.steps(5);
      Assert.Equal((1, 1, false, Vector3.one), (completed.n, stops[0].n, fill.gameObject.activeSelf, b.spritesParent.localScale));

      // A cancel keeps the fill on screen while its alpha drops, then hides it.
      init.startBreakingIndicator();
      init.invokeCompletion(BlockActionIndicator.CompletionState.Cancelled);
      Host.steps(22);
      Assert.True(cancelled.n == 1 && fill.gameObject.activeSelf && fill.color.a < 0.9f);
      Host.steps(10);
      Assert.False(fill.gameObject.activeSelf);
      // Invalid and interrupted fire once each with no start in between, so start stays at 1.
      init.invokeCompletion(BlockActionIndicator.CompletionState.Invalid);
      init.invokeCompletion(BlockActionIndicator.CompletionState.Interrupted);
      Assert.Equal((1, 1, 1, 1, 1), (completed.n, cancelled.n, invalid.n, interrupted.n, start.n));
    }

    /// <summary>
    /// The drill destroys up to 4 blocks along +x, one per 0.5 s wait, moving into each freed cell;
    /// the undestroyable rock at x 3 ends it after only two, destroying the drill and leaving the
    /// rock.
    /// </summary>
    [Fact]
    public void drill_destroys_blocks_in_its_way_until_an_undestroyable_one() {
      var grid = Scene.add<BlockGridManager>();
      var m = models();
      up<UpgradableDrill>().initialValue.set("_amountOfBlocksToDestroyInItsWay", 4u).set("_timeToWaitBeforeEachBlock", Duration.fromSeconds(0.5f));
      var dirt = btype<BlockTypeReplaceable>("dirt");
      var (d1, d2) = (block<Block>(dirt, 1, 0).set("_onBlockMinedEvent", evs(out var mined)), block<Block>(dirt, 2, 0));
      var rock = block<Block>(btype<BlockTypeUndestroyable>("rock"), 3, 0);
      var drill = block<BlockAnihilator>(btype<BlockTypeCraftable>("drill"), 0, 0);
      // block points at the drill itself, and stepDirectionX 1 sends it toward +x.
      drill.set("block", drill).set("stepDirectionX", 1).set("onTargetBlockDestroy", evs(out var hit)).set("onSelfDestroy", evs(out var gone));
      drill.invokeOnPlaced(grid, m);
      // On the first step d1 at x 1 is mined, firing its own mined event and the drill's hit
      // event.
      Host.step();
      Assert.True(!d1 && d2 && mined.n == 1 && hit.n == 1);
      // Part way to the next cell, x between 0.4 and 0.6.
      Host.steps(14);
      Assert.InRange(drill.transform.position.x, 0.4f, 0.6f);
      // d2 is gone and grid cell (2,0) now holds the drill.
      Host.steps(25);
      Assert.True(!d2 && hit.n == 2 && gone.n == 0 && grid.getBlock(new Point2D(2, 0)).__unsafeGetValue == drill);
      Host.steps(31);
      Assert.True(rock && gone.n == 1 && hit.n == 2 && !drill);
    }

    /// <summary>
    /// Placing the duck and spawner blocks removes them: the duck leaves a behaviour at its
    /// position that lays 3 eggs at rate 2, and the spawner instantiates the roster creature at its
    /// own position.
    /// </summary>
    [Fact]
    public void golden_duck_lays_eggs_at_its_rate_and_spawner_spawns_a_roster_creature() {
      var grid = Scene.add<BlockGridManager>();
      up<UpgradableCreatureSpawner>().initialValue.set("_creatureAddedToSpawnRoster", Scene.prefab<Creature>("creature"));
      var m = models();
      up<UpgradableGoldenDuck>().initialValue.set("_eggsToSpawn", 3u).set("_spawnRate", 2f);
      var duckPrefab = Scene.prefab<GoldenDuckBehaviour>("duck").set("eggPrefab", Scene.prefab<SpriteRenderer>("egg").gameObject);
      var duck = block<GoldenDuck>(btype<BlockTypeCraftable>("duck"), 2, 1)
        .set("goldenDuck", ScriptableObject.CreateInstance<GoldenDuckBehaviourPrefab>().set("_prefab", duckPrefab));
      // A null block type; block names the object after the class.
      var spawner = block<SingleRandomCreatureSpawn>(null, -3, 0);
      duck.invokeOnPlaced(grid, m);
      spawner.invokeOnPlaced(grid, m);
      Host.step();
      Assert.True(!duck && !spawner);
      Assert.Equal(new Vector3(2, 1, 0), UnityEngine.Object.FindObjectOfType<GoldenDuckBehaviour>().transform.position);
      Assert.Equal("creature(Clone)", UnityEngine.Object.FindObjectsOfType<Creature>().Single(c => c.transform.position == new Vector3(-3, 0, 0)).name);
      // Eggs are the only sprite renderers in the scene, so this counts eggs.
      int eggs() => UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Length;
      // No egg after 50 steps, the first after 75, all three after 195.
      Host.steps(50);
      Assert.Equal(0, eggs());
      Host.steps(25);
      Assert.Equal(1, eggs());
      Host.steps(120);
      Assert.Equal(3, eggs());
    }

    /// <summary>
    /// The water bomb fills only empty cells within radius 1, here two of the 3 it may spawn; with
    /// no empty cell it spawns none but still fires its start. A radius-1 sponge then removes the
    /// liquid next to it and not the liquid further off.
    /// </summary>
    [Fact]
    public void water_bomb_fills_empty_cells_around_even_none_and_sponge_sucks_liquid_in() {
      var grid = Scene.add<BlockGridManager>();
      var m = models();
      up<UpgradableWaterBomb>().initialValue.set("_amountSpawnedFromExplosion", 3u).set("_explosionRadius", 1u);
      up<UpgradableSponge>().initialValue.set("_blockSuctionRadius", 1u);
      var (dirt, water) = (btype<BlockTypeReplaceable>("dirt"), Scene.prefab<LiquidBlock>("water"));
      water.set("_blockType", btype<BlockTypeUndestroyable>("water")).set("_spritesParent", node(water, "sprite"));
      Point2D pt(int x, int y) => new Point2D(x, y);
      // Dirt fills the radius-1 neighbourhoods of (0,0) and (10,0) except (1,0) and (-1,-1), the
      // two cells left empty.
      foreach (var p in pt(0, 0).around(1).Concat(pt(10, 0).around(1))) if (p != pt(1, 0) && p != pt(-1, -1)) block<Block>(dirt, p.x, p.y);
      LiquidBlockExplode bomb(int x, out Counter c) => block<LiquidBlockExplode>(btype<BlockTypeCraftable>("bomb"), x, 0)
        .set("_type", LiquidBlockExplode.ExplosionType.Water).set("liquidBlock", water).set("onStart", evs(out c));
      bomb(0, out var exploded).invokeOnPlaced(grid, m);
      Assert.True(exploded.n == 1 && grid.isPositionTakenByLiquid(pt(1, 0)) && grid.isPositionTakenByLiquid(pt(-1, -1)));
      Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<LiquidBlock>().Length);
      // A bomb with no empty cell around spawns nothing.
      bomb(10, out var full).invokeOnPlaced(grid, m);
      Assert.Equal((1, 2), (full.n, UnityEngine.Object.FindObjectsOfType<LiquidBlock>().Length));

      // The liquid at (1,0) and its sprite, kept to follow the suction.
      var wet = grid.getBlock(pt(1, 0)).__unsafeGetValue;
      var sprite = wet.spritesParent;
      // Sponge at (2,0): (1,0) is within radius 1 of it and (-1,-1) is not; suction lasts 0.2 s.
      block<MinecraftSponge>(btype<BlockTypeCraftable>("sponge"), 2, 0).set("suctionDuration", new FRange(0.2f, 0.2f))
        .set("onPlace", evs(out var sucked)).invokeOnPlaced(grid, m);
      Host.steps(6);
      // The liquid block is gone at once while its sprite moves toward the sponge (x between 1.05
      // and 1.7) and shrinks; the sprite is destroyed later.
      Assert.True(!wet && sucked.n == 1 && !grid.isPositionTaken(pt(1, 0)) && grid.isPositionTakenByLiquid(pt(-1, -1)));
      Assert.True(sprite.position.x > 1.05f && sprite.position.x < 1.7f && sprite.localScale.x < 0.95f);
      Host.steps(10);
      Assert.False(sprite);
    }

    /// <summary>
    /// The turret sets its range collider to range 4, aims at the first enemy that entered, shoots
    /// at rate 2, turns to the next target when one leaves, stops and resets when the last one is
    /// deactivated, and shrinks away once its 3 s are up.
    /// </summary>
    [Fact]
    public void turret_aims_shoots_at_its_rate_stops_when_it_loses_its_last_target_and_goes() {
      var grid = Scene.add<BlockGridManager>();
      var m = models();
      up<UpgradableTurret>().initialValue.set("_range", 4f).set("_fireRate", 2f).set("_duration", Duration.fromSeconds(3));
      var t = block<Turret>(btype<BlockTypeCraftable>("turret"), 0, 0);
      var head = node(t, "head");
      DG.Tweening.DOTweenAnimation anim(Component c, DG.Tweening.DOTweenAnimation.AnimationType type, float d) {
        var a = c.gameObject.AddComponent<DG.Tweening.DOTweenAnimation>();
        a.autoPlay = false;
        a.animationType = type;
        a.duration = d;
        return a;
      }
      t.set("rotationParent", head).set("onShotEvt", evs(out var shots)).set("projectile", Scene.prefab<SpriteRenderer>("shot").gameObject)
        .set("rangeCollider", t.gameObject.AddComponent<CircleCollider2D>()).set("shootPosition", node(head, "muzzle"))
        .set("resetPosition", anim(head, DG.Tweening.DOTweenAnimation.AnimationType.LocalRotate, 0.2f))
        .set("endScaleTween", anim(t, DG.Tweening.DOTweenAnimation.AnimationType.Scale, 0.5f));
      // Enemy creature tagged Enemy with a hit collider on a child; the collider is what the
      // trigger messages carry.
      Collider2D enemy(float x, float y) {
        var c = Scene.add<Creature>("enemy");
        c.tag = unity_setting_handles.Tags.Enemy;
        c.transform.position = new Vector3(x, y, 0);
        c.set("_bodyTransform", c.transform);
        return child<CircleCollider2D>(c, "hit");
      }
      t.invokeOnPlaced(grid, m);
      Assert.Equal(4f, t.get<CircleCollider2D>("rangeCollider").radius);
      var (up_, left) = (enemy(0, 3), enemy(-3, 0));
      // Trigger messages sent by hand: up at (0,3) enters first, and the head turns to z 90 toward
      // it.
      t.SendMessage("OnTriggerEnter2D", up_);
      t.SendMessage("OnTriggerEnter2D", left);
      Assert.Equal(90f, head.rotation.eulerAngles.z, 2);
      // One shot and one projectile after 32 steps.
      Host.steps(32);
      Assert.Equal((1, 1), (shots.n, UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Length));
      // With up gone the turret aims at left (-3,0), flipped to y 180, and shoots again.
      t.SendMessage("OnTriggerExit2D", up_);
      Assert.Equal(180f, head.rotation.eulerAngles.y, 2);
      Host.steps(32);
      Assert.Equal(2, shots.n);
      // Deactivating left's creature stops fire and resets the head's local rotation to zero.
      left.transform.parent.gameObject.SetActive(false);
      Host.steps(32);
      Assert.True(shots.n == 2 && head.localEulerAngles == Vector3.zero);
      // The end scale tween runs: still alive but smaller, then destroyed.
      Host.steps(90);
      Assert.True(t && t.transform.localScale.x < 0.9f);
      Host.steps(30);
      Assert.False(t);
    }

    /// <summary>
    /// Each tutorial place fires its own event when a block appears on it, and allBlocksPlacedRx
    /// turns true only once both places are taken; a block elsewhere fires nothing.
    /// </summary>
    [Fact]
    public void placing_tutorial_fires_place_events_and_completes_when_every_place_is_taken() {
      var grid = Scene.add<BlockGridManager>();
      BlockPlacingTutorial.PlaceWithEvents place(int x, out Counter c) {
        var t = node(grid, "place");
        t.position = new Vector3(x, 0, 0);
        return new BlockPlacingTutorial.PlaceWithEvents().set("_blockPlace", t).set("_whenBlockPlaced", evs(out c));
      }
      var tut = new BlockPlacingTutorial().set("_placesWithEvents", new[] { place(1, out var a), place(2, out var b) });
      var dirt = btype<BlockTypeReplaceable>("dirt");
      (int, int, bool) put(int x) {
        // Each call adds dirt at (x,0) and then tells the tutorial about that cell.
        block<Block>(dirt, x, 0);
        tut.invokeEventsOnBlock(new Point2D(x, 0), grid);
        return (a.n, b.n, tut.allBlocksPlacedRx.value);
      }
      Assert.Equal((0, 0, false), put(5));
      Assert.Equal((1, 0, false), put(1));
      Assert.Equal((1, 1, true), put(2));
    }

    /// <summary>
    /// A block stream lists itself in active instances while enabled and spawns its block as a
    /// child at its own position; ItemsToCollect fires once every listed object is destroyed, and a
    /// BlockEffect starts on the first frame and removes itself after its 0.5 s.
    /// </summary>
    [Fact]
    public void stream_spawns_its_block_items_to_collect_complete_and_block_effect_goes() {
      var stream = Scene.add<BlockStream>().set("spawn", Scene.prefab<Block>("falling"));
      stream.transform.position = new Vector3(2, 3, 0);
      Assert.Contains(stream, BlockStream.instances.active);
      stream.spawnBlock();
      var spawned = stream.GetComponentInChildren<Block>();
      Assert.Equal((new Vector3(2, 3, 0), "falling(Clone)"), (spawned.transform.position, spawned.name));
      stream.gameObject.SetActive(false);
      Assert.DoesNotContain(stream, BlockStream.instances.active);

      var (a, b) = (new GameObject("a"), new GameObject("b"));
      Scene.add<ItemsToCollect>().set("_list", new[] { a, b }).set("_onComplete", evs(out var done));
      var fx = Scene.add<BlockEffect>().set("onStart", evs(out var started)).set("_duration", 0.5f);
      // After one step the effect has started; destroying a still leaves b, so nothing completes.
      Host.step();
      UnityEngine.Object.Destroy(a);
      Host.step();
      Assert.True(done.n == 0 && started.n == 1 && fx);
      UnityEngine.Object.Destroy(b);
      Host.steps(30);
      Assert.True(done.n == 1 && started.n == 1 && !fx);
    }

    /// <summary>
    /// Grid checks log a block that lands in a cell already taken, and a block type reports a base
    /// block whose own type is another.
    /// </summary>
    [Fact]
    public void checks_report_two_blocks_in_a_cell_and_a_base_block_of_another_type() {
      var dirt = btype<BlockTypeReplaceable>("dirt");
      var helper = Scene.add<BlockGridHelper>().set("blockWidth", 1f).set("blockHeight", 1f);
      block<Block>(dirt, 0, 0);
      block<Block>(dirt, 1, 0);
      Assert.DoesNotContain("already slotted", logged(helper.validateGrid));
      // (1.2, 0.1) lands in slot (1,0), already held by the block at (1,0), so exactly one line
      // reports it.
      block<Block>(dirt, 1.2f, 0.1f);
      Assert.Single(logged(helper.validateGrid).Split('\n'), l => l.Contains("A block is already slotted in [slot:(1,0)"));

      // A base block of dirt's own type gives no messages; stone reusing dirt's base block gets
      // one saying its blockType should be stone.
      dirt.set("_baseBlock", Scene.prefab<Block>("dirt block").set("_blockType", dirt));
      Assert.Empty(dirt.onObjectValidate(helper));
      var stone = btype<BlockTypeCraftable>("stone").set("_baseBlock", dirt.baseBlock);
      Assert.Contains("should have its blockType set to stone", stone.onObjectValidate(helper).Single().s);
    }
  }
}
