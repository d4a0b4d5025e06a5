// The host's part: builds the demo scene, steps Unity's player loop on the stand-in, gives inputs, prints what the game does.
using System;
using System.Linq;
using Assets.Code.Blocks;
using Assets.Code.Currency;
using Assets.Code.Init;
using Assets.Code.Screens.Bindings;
using Assets.modules.puzzle;
using Code.Blocks;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program {
  /// <summary>
  /// Set once in Main and read by every helper below.
  /// </summary>
  static GameInit game;

  static string inventory() {
    var inv = game.blockInventory;
    // Lists each owned block type with the count from amountOfBlocks, or prints "empty".
    return inv.blocksOwned.Count == 0 ? "empty" : string.Join(", ", inv.blocksOwned.Keys.Select(t => $"{t.name} x{inv.amountOfBlocks(t)}"));
  }

  /// <summary>
  /// Prints the name of the block type at the cell, or "empty".
  /// </summary>
  static string cell(int x, int y) => game.get<BlockGridManager>("grid").getBlock(new Point2D(x, y)).fold("empty", b => b.blockType.name);

  /// <summary>
  /// Returns the first AudioSource with that name anywhere under the scene root; First throws if
  /// there is none.
  /// </summary>
  internal static AudioSource sound(GameInit game, string name) =>
    game.transform.parent.GetComponentsInChildren<AudioSource>().First(a => a.name == name);

  internal static void click(object o, string forwarder) => o.get<UIClickForwarder>(forwarder).OnPointerClick(new PointerEventData());

  // A finger on the game camera (orthographic, size 5, at the origin, 1920x1080 screen) over a world point, held
  // for some frames or until the cell is empty; returns the frames held.
  static int touch(int x, int y, int frames) {
    // A size-5 orthographic camera shows 5 units over half the 1080-pixel height, which is 540 / 5
    // = 108 pixels per unit. So cell (1,0) is at pixel (1068, 540).
    Host.setMouse(new Vector3(960 + x * 108, 540 + y * 108, 0));
    Host.setKey(KeyCode.Mouse0, true);
    var held = 0;
    // The held == 0 test makes at least one frame run even if the cell is already empty. After
    // that the loop stops at frames or as soon as the cell empties.
    while (held < frames && (held == 0 || cell(x, y) != "empty")) { Host.step(); held++; }
    Host.setKey(KeyCode.Mouse0, false);
    // One more frame after the release lets the game see that the touch has ended.
    Host.step();
    return held;
  }

  static int Main() {
    // Gravity is turned off before the scene is built so that it is already zero when the car's
    // bodies exist.
    Physics2D.gravity = Vector2.zero; // the stand-in has no collision solver: no ground would hold the car
    game = DemoScene.build();
    Host.step();
    var coins = game.coins;
    var shop = game.get<MinecraftPausePanelBinding>("pausePanel").get<MinecraftUpgradesAndConsumablesBinding>("minecraftUpgradesAndConsumablesBinding");
    // Returns child i of the named grid layout in the pause panel's shop.
    MinecraftUpgradeBinding icon(string grid, int i) => shop.get<Transform>(grid).GetChild(i).GetComponent<MinecraftUpgradeBinding>();
    string level(string what) => $"{what} level {shop.get<SelectedUpgradableBinding>("selectedUpgradableBinding").get<Text>("selectedItemLevelNumber").text}";
    Console.WriteLine($"start: coins {coins.coins}, inventory {inventory()}, cells (1,0) {cell(1, 0)}, (1,-1) {cell(1, -1)}, (3,0) {cell(3, 0)}");

    // Ten frames are not enough to mine the dirt, so the release cancels the mining.
    touch(1, 0, 10);
    Console.WriteLine($"touch (1,0) released after 10 frames: mining cancelled, cell (1,0) {cell(1, 0)}, inventory {inventory()}");
    var frames = touch(1, 0, 200);
    Console.WriteLine($"touch (1,0) held: dirt mined with the shovel in {frames} frames, cell (1,0) {cell(1, 0)}, inventory {inventory()}, " +
      $"the indicator's completed event played the mined sound {Program.sound(game, "minedSound").isPlaying}");
    var indicator = game.get<BlockActionIndicator>("actionIndicator").transform;
    frames = touch(1, -1, 200);
    Console.WriteLine($"touch (1,-1) held: stone mined with the pickaxe in {frames} frames, indicator at ({indicator.position.x}, {indicator.position.y}), cell (1,-1) {cell(1, -1)}, inventory {inventory()}");

    // First throws if mining left no dirt in the inventory.
    var dirt = game.blockInventory.blocksOwned.Keys.First(t => t.name == "dirt");
    // A finger on the dirt slot, over the grid cell (1,-1): the inventory takes the touch, the grid does not.
    Host.setMouse(new Vector3(960 + 108, 540 - 108, 0));
    Host.setKey(KeyCode.Mouse0, true);
    // The slot is clicked while the mouse is held over cell (1,-1), so both the inventory and the
    // grid could react during the step that follows.
    click(game.blockInventory.blocksOwned[dirt].slotView, "clickForwarder");
    Host.step();
    Host.setKey(KeyCode.Mouse0, false);
    Host.step();
    Console.WriteLine($"dirt slot tapped over the empty cell (1,-1): cell (1,-1) {cell(1, -1)}, inventory {inventory()}");
    touch(3, 0, 1);
    Console.WriteLine($"touch (3,0): dirt placed, cell (3,0) {cell(3, 0)}, inventory {inventory()}");
    // The dirt placed at (3,0) used up the last dirt, so the next touch places from the stone
    // slot.
    touch(4, 0, 1);
    Console.WriteLine($"touch (4,0): the stone slot is now selected, placed, cell (4,0) {cell(4, 0)}, inventory {inventory()}");
    touch(5, 0, 1);
    Console.WriteLine($"touch (5,0) with an empty inventory: nothing placed, cell (5,0) {cell(5, 0)}, inventory {inventory()}");

    click(icon("purchasablesGridLayout", 0), "_clickForwarder");
    click(shop, "purchaseClickForwarder");
    Console.WriteLine($"shop: tnt bought for {shop.get<Text>("purchasePrice").text}: coins {coins.coins}, inventory {inventory()}");

    click(icon("toolsGridLayout", 3), "_clickForwarder");
    Console.WriteLine($"shop: pickaxe picked, {level("pickaxe")}, upgrade price {shop.get<Text>("upgradePrice").text}, coins {coins.coins}");
    click(shop, "upgradeClickForwarder");
    Console.WriteLine($"shop: pickaxe upgraded: coins {coins.coins}, {level("pickaxe")}, model level {game.upgradeModels.pickaxe.currentLevel.value.levelIndex}");
    // A finger held on the dirt at (2,0), then slid onto the stone at (2,-1) and held there.
    Host.setMouse(new Vector3(960 + 2 * 108, 540, 0));
    Host.setKey(KeyCode.Mouse0, true);
    Host.steps(5);
    frames = touch(2, -1, 200);
    Console.WriteLine($"touch held on (2,0) for 5 frames, then slid onto (2,-1): the indicator's interrupted event played its sound {sound(game, "interruptedSound").isPlaying}, " +
      $"stone mined with the better pickaxe in {frames} frames, cell (2,0) {cell(2, 0)}, cell (2,-1) {cell(2, -1)}, inventory {inventory()}");

    var stream = game.transform.parent.GetComponentInChildren<BlockStream>();
    Console.WriteLine($"after {Time.time:F1} s the stream at (6,0) has spawned {stream.transform.childCount} {stream.GetComponentInChildren<Block>().blockType.name} blocks on its own");
    var part = game.get<RectTransform>("puzzleZone").GetComponentInChildren<DraggablePuzzlePart>();
    // uv[0] and uv[2] are read as two opposite corners of the first part's rectangle in the
    // texture.
    var uv = part.GetComponent<MeshFilter>().mesh.uv;
    Console.WriteLine($"puzzle: {game.get<RectTransform>("puzzleZone").childCount} parts; the first shows uv ({uv[0].x}, {uv[0].y})-({uv[2].x}, {uv[2].y}) of the {part.renderer.sharedMaterial.mainTexture.width}x{part.renderer.sharedMaterial.mainTexture.height} texture");
    Console.WriteLine($"  the parts start at random places of the 2x2 zone (seed 7): {string.Join(", ", game.get<RectTransform>("puzzleZone").GetComponentsInChildren<DraggablePuzzlePart>().Select(p => $"({p.transform.localPosition.x:F2}, {p.transform.localPosition.y:F2})"))}");
    var shopTab = game.get<MinecraftPausePanelBinding>("pausePanel").get<MinecraftPausePanelBinding.Tab>("shopTab");
    click(shopTab.header, "_clickForwarder");
    var button = shopTab.panel.GetComponentInChildren<BuyCoinsButton>();
    click(button, "_button");
    Host.steps(5);
    Console.WriteLine($"shop tab: buy {button.amount.text} coins for {button.price.text} pressed, billing answers unpaid: coins {coins.coins}");

    // The three scenarios share one game and run in this order, with a car speed upgrade bought
    // between the first two.
    var flow = new Flow(game);
    flow.startToFirstWin();
    click(icon("toolsGridLayout", 1), "_clickForwarder");
    click(shop, "upgradeClickForwarder");
    Console.WriteLine($"shop: car speed upgraded: coins {coins.coins}, {level("car speed")}, boost {game.upgradeModels.carSpeed.currentLevel.value.data.carSpeed:F2}");
    flow.secondWinNextAndLoss();
    flow.noAdsBuyCoinsAndNoFuel(() => click(game.get<MinecraftPausePanelBinding>("pausePanel"), "noAds"));
    // Returns 0 once every step has run.
    return 0;
  }
}
