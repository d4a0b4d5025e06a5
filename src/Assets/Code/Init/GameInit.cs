/*
 * Boots and runs a single scene. Awake builds the coin, upgrade and fuel models, wraps each
 * assigned screen binding in its Init object, wires their click streams and registers the screens
 * with a screen controller, skipping pieces whose fields are unset. All subscriptions and screens
 * are tracked and disposed together on destroy. Screen events flow through _events into
 * onScreenEvent, which starts, restarts or leaves levels, opens screens and handles fuel refills.
 * Each frame, Update reads keys and the pointer to steer the car, spawn stream blocks, and mine or
 * place blocks on the grid. Every purchase goes through purchase, which records that something was
 * bought.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.assets;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration.ConfigClasses;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Forwarded;
using Assets.Code.UI;
using Assets.Code.Utils;
using Assets.modules.code_events.Events;
using Assets.modules.module_sounds;
using Assets.modules.puzzle;
using Assets.modules.screen_controller;
using Code.Blocks;
using Code.Blocks.MinecraftUpgradables;
using com.tinylabproductions.TLPGame.AdNetworks;
using com.tinylabproductions.TLPGame.Analytics;
using com.tinylabproductions.TLPGame.Configuration;
using com.tinylabproductions.TLPGame.Init;
using com.tinylabproductions.TLPGame.Purchases;
using com.tinylabproductions.TLPGame.tlpiab;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Configuration;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Pools;
using JetBrains.Annotations;
using UnityEngine;
using Coroutine = UnityEngine.Coroutine;
using static Code.Blocks.MinecraftUpgradables.MinecraftUpgradeModels;

namespace Assets.Code.Init {
  using com.tinylabproductions.TLPLib.Reactive;

  public class GameInit : MonoBehaviour {
    /// <summary>
    /// Inspector entry that becomes a cross-promotion app button on the start screen.
    /// </summary>
    [Serializable] public class XPromoGame {
      public string url;
      public Texture2D icon;
    }

    [Header("Models")]
    [SerializeField] int startingCoins;
    [SerializeField, NotNull] TextAsset config;
    [SerializeField, NotNull] VirtualCurrencyIAP[] coinsIAPs = new VirtualCurrencyIAP[0];
    [SerializeField, NotNull] PermanentIAP fuelRefillIAP;
    [SerializeField, NotNull] UpgradableBackpack backpack;
    [SerializeField, NotNull] UpgradableCarSpeed carSpeed;
    [SerializeField, NotNull] UpgradableCarJumpHeight carJumpHeight;
    [SerializeField, NotNull] UpgradablePickaxe pickaxe;
    [SerializeField, NotNull] UpgradableAxe axe;
    [SerializeField, NotNull] UpgradableShovel shovel;
    [SerializeField, NotNull] UpgradableWaterBucket waterBucket;
    [SerializeField, NotNull] UpgradableLavaBucket lavaBucket;
    [SerializeField, NotNull] UpgradableTnt tnt;
    [SerializeField, NotNull] UpgradableNuke nuke;
    [SerializeField, NotNull] UpgradableWaterBomb waterBomb;
    [SerializeField, NotNull] UpgradableLavaBomb lavaBomb;
    [SerializeField, NotNull] UpgradableGoldenDuck goldenDuck;
    [SerializeField, NotNull] UpgradableCreatureSpawner creatureSpawner;
    [SerializeField, NotNull] UpgradableRocket rocket;
    [SerializeField, NotNull] UpgradableDrill drill;
    [SerializeField, NotNull] UpgradableSponge sponge;
    [SerializeField, NotNull] UpgradableTurret turret;
    [SerializeField, NotNull] UpgradableLaser laser;
    /// <summary>
    /// Each consumable upgrade is paired with its block type in Awake, and
    /// upgradeModels.purchasables maps a bought model back to that block.
    /// </summary>
    [SerializeField, NotNull] BlockType tntBlock, nukeBlock, waterBombBlock, lavaBombBlock, goldenDuckBlock,
      creatureSpawnerBlock, rocketBlock, drillBlock, spongeBlock, turretBlock, laserBlock;

    [Header("Minecraft level")]
    [SerializeField] Camera gameCamera;
    [SerializeField] BlockGridManager grid;
    [SerializeField] BlockInventory inventory;
    [SerializeField] BlockActionIndicator actionIndicator;
    [SerializeField] PlayScreen playScreen;
    [SerializeField] MinecraftPausePanelBinding pausePanel;
    [SerializeField] UnityOptionBlockPlacingTutorial placingTutorial;

    [Header("Coins")]
    [SerializeField] BuyCoinsDialogBinding buyCoinsDialogPrefab;
    [SerializeField] BuyCoinsScreen buyCoinsScreen;
    [SerializeField] Audio coinCollectSound;
    [SerializeField] GameObject coinPrefab;
    [SerializeField] Sprite gameCoinSprite;
    [SerializeField] GameCoinsView coinsView;
    [SerializeField] bool showCoinsPlusIcon;
    [SerializeField] BuyBoxButton buyBoxButton;
    [SerializeField] int lotteryBoxPrice, freeBoxes;

    [Header("Menus")]
    [SerializeField] StartScreen startScreen;
    [SerializeField] Sprite playIcon;
    [SerializeField] XPromoGame[] xPromoGames = new XPromoGame[0];
    [SerializeField] NoAdsScreen noAdsScreen;
    [SerializeField] PermanentIAP noAdsIAP;
    [SerializeField] BackButton backButton;
    [SerializeField] WorldBinding world;
    [SerializeField] Camera canvasCamera;
    [SerializeField] CarMaterialFactory carMaterialFactory;

    [Header("Puzzle")]
    [SerializeField] PuzzleBox puzzle;
    [SerializeField] DraggablePuzzlePart puzzlePartPrefab;
    [SerializeField] RectTransform puzzleZone;

    [Header("Level")]
    [SerializeField] Transform carStartPoint;
    [SerializeField] ItemsToCollect levelItemsPrefab;

    /// <summary>
    /// Owns every subscription and screen created here; disposing it in OnDestroy tears them all
    /// down at once.
    /// </summary>
    readonly DisposableTracker tracker = new DisposableTracker();
    readonly Subject<ScreenEvent> _events = new Subject<ScreenEvent>();
    readonly Subject<PurchasesInitPartFKRs.BuyingCoins> coinButtonPressed = new Subject<PurchasesInitPartFKRs.BuyingCoins>();
    /// <summary>
    /// Player preferences: somethingPurchased is set and saved after any paid purchase, and
    /// levelFinishedOnce marks that some level has been finished before.
    /// </summary>
    readonly PrefVal<bool> somethingPurchased = PrefVal.player.boolean("something purchased", false);
    readonly PrefVal<bool> levelFinishedOnce = PrefVal.player.boolean("level finished once", false);
    /// <summary>
    /// Pointer position, refreshed every Update and handed to the level select screen.
    /// </summary>
    readonly IRxRef<ScreenPosition> mouse = RxRef.a(new ScreenPosition(Vector2.zero));
    /// <summary>
    /// Count of puzzle parts slotted so far; each part's slotted callback adds one.
    /// </summary>
    readonly IRxRef<int> _puzzlePartsSlotted = RxRef.a(0);
    public readonly TLPIAB iab = new TLPIAB();
    public readonly TLPAds ads = new TLPAds();
    public readonly TLPAnalytics analytics = new TLPAnalytics();

    public IObservable<ScreenEvent> events => _events;
    public IRxVal<int> puzzlePartsSlotted => _puzzlePartsSlotted;
    public GameCoinsModel coins { get; private set; }
    public MinecraftUpgradeModels upgradeModels { get; private set; }
    public AdvancedGameModel fuel { get; private set; }
    public BlockInventory.Init blockInventory { get; private set; }
    public BlockActionIndicator.Init blockActionIndicator { get; private set; }
    public MinecraftPausePanelBinding.Init minecraftPausePanel { get; private set; }
    public ScreenController<ScreensEnum> screens { get; private set; }
    public WorldModel worldModel { get; private set; }
    public BaseCar car { get; private set; }
    public ItemsToCollect levelItems { get; private set; }

    /// <summary>
    /// The running mining coroutine, if any, and the cell it works on; Update compares that cell
    /// with the cell under a held touch.
    /// </summary>
    Option<Coroutine> mining = Option<Coroutine>.None;
    Point2D miningCell;
    StartScreen.Init start;
    LevelSelectScreen.Init levelSelect;
    PlayScreen.Init play;
    LevelFinishedScreenNormal.Init levelFinished;
    BuyCoinsScreen.Init buyCoins;
    NoAdsScreen.Init noAds;
    LevelId level;
    /// <summary>
    /// playing stays true from startLevel until the level is finished or left with back;
    /// inventoryTookTouch is cleared every Update.
    /// </summary>
    bool playing, inventoryTookTouch;

    void Awake() {
      coins = new GameCoinsModel(startingCoins);
      upgradeModels = new MinecraftUpgradeModels(
        backpack, carSpeed, carJumpHeight, pickaxe, axe, shovel, waterBucket, lavaBucket,
        Pair.a(tnt, tntBlock), Pair.a(nuke, nukeBlock), Pair.a(waterBomb, waterBombBlock),
        Pair.a(lavaBomb, lavaBombBlock), Pair.a(goldenDuck, goldenDuckBlock),
        Pair.a(creatureSpawner, creatureSpawnerBlock), Pair.a(rocket, rocketBlock), Pair.a(drill, drillBlock),
        Pair.a(sponge, spongeBlock), Pair.a(turret, turretBlock), Pair.a(laser, laserBlock)
      );
      // The config is parsed once here; the result feeds the fuel model and the finish screen.
      var gameConfig = Config.parse(config.text, AdvancedMotoGameConfig.parser);
      fuel = new AdvancedGameModel(gameConfig.advancedSettings, somethingPurchased);
      // Coin packs bought from any buy-coins dialog arrive here. After a paid purchase the pack's
      // total is added and saved to disk, and then the dialog's own callback runs.
      coinButtonPressed.subscribe(tracker, buying => purchase(buying.iap, () => {
        coins.savedCoins += buying.iap.totalAmount;
        coins.saveOnDisk();
        buying.onPurchaseSuccess(buying.iap);
      }));
      _events.subscribe(tracker, onScreenEvent);

      // Local factory shared by the buy-coins screen and the pause panel; each call instantiates a
      // fresh dialog under the given parent.
      BuyCoinsDialogBinding.Init createBuyCoinsDialog(
        IScreen<ScreensEnum> screen, Transform parent, Action<VirtualCurrencyIAP> onPurchaseSuccess
      ) => new BuyCoinsDialogBinding.Init(
        Instantiate(buyCoinsDialogPrefab, parent), screen, Future.successful<ITLPSupportedIAB>(iab),
        coinsIAPs.ToImmutableList(), coinButtonPressed, onPurchaseSuccess, somethingPurchased,
        Future.successful(ads), coins
      );

      // Without a coins view there is no buy-coins click, and the coin animation targets the
      // buy-coins screen's own position instead.
      var view = coinsView
        ? new GameCoinsView.Init(coinsView, coins.viewCoinsRx, RxVal.cached(showCoinsPlusIcon), gameCoinSprite) : null;
      if (view != null) view.onBuyCoinsClicked.subscribe(tracker, _ => show(buyCoins));
      if (buyCoinsScreen) tracker.track(buyCoins = new BuyCoinsScreen.Init(
        buyCoinsScreen, createBuyCoinsDialog, coinCollectSound, _events, coins,
        view != null ? view.iconPosition : buyCoinsScreen.transform.position,
        new GameObjectPool<GameObject>(() => Instantiate(coinPrefab), go => go), gameCoinSprite
      ));
      if (buyBoxButton)
        new BuyBoxButton.Init(buyBoxButton, coins.savedCoinsRx, lotteryBoxPrice, RxVal.cached(freeBoxes)).isActive.value = true;
      // The cross-promotion config is wrapped so that it is built from xPromoGames only when first
      // needed.
      if (startScreen) tracker.track(start = new StartScreen.Init(
        startScreen,
        new DelayedInitSubsystem<TLPXPromoStatefulConfig>(() => new TLPXPromoStatefulConfig(
          new XPromoShared(Color.white),
          xPromoGames.Select(g => new XPromoApp(g.url, false, g.icon, new GridButtonSettings(Option<string>.None)))
            .ToImmutableList()
        )),
        Option<LogoUIBinding>.None, playIcon, _events, Option<GreedyGamePromotion.Init>.None,
        Option<StartScreen.Init.CreateMiniGameButton>.None, new UnlockedFeatures(showExternalLinks: true)
      ));
      if (start != null) {
        start.setTLPXPromoVisible(true);
        start.start.onClick.subscribe(tracker, _ => show(levelSelect));
      }
      if (noAdsScreen) {
        tracker.track(noAds = new NoAdsScreen.Init(noAdsScreen));
        noAds.unlockClicked.subscribe(tracker, _ => purchase(noAdsIAP, back));
        noAds.closeClicked.subscribe(tracker, _ => back());
      }
      if (backButton) {
        // Press and release are forwarded to the button's own events, and release also acts as
        // back.
        backButton.button.onDown.subscribe(tracker, _ => backButton.buttonPressed.invoke());
        backButton.button.onUp.subscribe(tracker, _ => {
          backButton.buttonReleased.invoke();
          back();
        });
      }
      // The world supplies the level select and finish screen prefabs; both are instantiated under
      // this object, and picking a level starts it.
      if (world) {
        world.init();
        worldModel = new WorldModel(world);
        tracker.track(levelSelect = Instantiate(world.levelSelectScreenPrefab, transform)
          .createScreen(_events, worldModel, canvasCamera, mouse));
        levelSelect.levelStart.subscribe(tracker, startLevel);
        tracker.track(levelFinished = Instantiate(world.finishScreenPrefab, transform).createScreen(
          _events, worldModel, gameConfig, new GameConfigCommon(), analytics, coins.some(), Option<SoundInfo>.None,
          Future.successful(ads), carMaterialFactory, Option<CurrencyModule>.None
        ));
      }
      if (puzzle) createPuzzle();
      if (playScreen) tracker.track(play = new PlayScreen.Init(playScreen));
      // Only screens actually created are registered; unset inspector fields leave nulls that are
      // filtered out.
      screens = new ScreenController<ScreensEnum>(
        new IUsableScreen<ScreensEnum>[] { start, levelSelect, play, levelFinished, buyCoins, noAds }.Where(s => s != null)
      );

      // Everything below serves the block grid; without a grid, Awake stops here and the
      // grid-related properties stay null.
      if (!grid) return;
      // Inventory caps follow the backpack level: a type's cap is its base maximum times the
      // level's size multiplier.
      blockInventory = new BlockInventory.Init(
        inventory, RxVal.cached(true),
        type => upgradeModels.backpack.currentLevel.map(level => maxInInventory(type, level.data.inventorySizeMultiplier))
      );
      // Set when the inventory UI takes a touch, so Update ignores that same press on the grid.
      blockInventory.inventoryTouch.subscribe(tracker, _ => inventoryTookTouch = true);
      blockActionIndicator = new BlockActionIndicator.Init(actionIndicator, upgradeModels);
      minecraftPausePanel = new MinecraftPausePanelBinding.Init(
        pausePanel, upgradeModels, play, createBuyCoinsDialog, coins, somethingPurchased.map(p => !p), _events,
        F.some<ITLPIAB>(iab)
      );
      tracker.track(blockInventory);
      tracker.track(blockActionIndicator);
      tracker.track(minecraftPausePanel);
      // Each consumable bought in the pause panel adds one block of its paired type.
      minecraftPausePanel.purchasedConsumable.subscribe(
        tracker, model => blockInventory.addBlocks(upgradeModels.purchasables[model], 1)
      );
    }

    void Start() {
      // Does nothing if there is no start screen.
      show(start);
      foreach (var tutorial in placingTutorial.value) tutorial.beforePlacing.invoke();
    }

    void Update() {
      mouse.value = new ScreenPosition(Input.mousePosition);
      if (Input.GetKeyDown(KeyCode.Escape)) back();
      // finishLevel clears playing, so a lost car ends the level as a loss only once.
      if (playing && car.lost) finishLevel(false);
      // Right arrow drives forward and left arrow backward; right wins when both are held.
      if (car) car.driveMode =
        Input.GetKey(KeyCode.RightArrow) ? BaseCar.DriveMode.AccelerateForward
        : Input.GetKey(KeyCode.LeftArrow) ? BaseCar.DriveMode.AccelerateBackward
        : BaseCar.DriveMode.Nothing;
      // A stream spawns when Time.time crosses a multiple of its spawnTime during this frame; e.g.
      // spawnTime 2 and a frame from 3.99 to 4.01 give 1 then 2, so one block. A frame spanning
      // several multiples still spawns only one.
      foreach (var stream in BlockStream.instances.active)
        if ((int) (Time.time / stream.spawnTime) > (int) ((Time.time - Time.deltaTime) / stream.spawnTime)) stream.spawnBlock();
      if (!grid) return;
      // A touch that the inventory took (the UI gets it first) is not also a touch on the grid.
      var touched = gameCamera.ScreenToWorldPoint(Input.mousePosition);
      if (Input.GetMouseButtonDown(0) && !inventoryTookTouch) touch(touched);
      // A held touch that moves onto another cell while mining starts a new action there.
      else if (Input.GetMouseButton(0) && mining.isSome && grid.worldToGridPos(touched) != miningCell) touch(touched);
      inventoryTookTouch = false;
      // Releasing the press cancels mining that is still in progress; finished mining has already
      // cleared the field.
      if (Input.GetMouseButtonUp(0) && mining.isSome) stopMining(BlockActionIndicator.CompletionState.Cancelled);
    }

    /// <summary>
    /// Car part sprites are updated after the frame's input and physics, using the car's audio
    /// player, drive mode and frames since wheel contact.
    /// </summary>
    void LateUpdate() {
      if (!car) return;
      foreach (var part in car.GetComponentsInChildren<CarPartSprites>())
        part.lateUpdate(
          car, car.gameObject.GetComponentSafe<CarAudioPlayer>(), car.driveMode, car.framesSinceWheelCollision
        );
    }

    void OnDestroy() => tracker.Dispose();

    /// <summary>
    /// Null screens, coming from unset inspector fields, are ignored.
    /// </summary>
    void show(IUsableScreen<ScreensEnum> screen) {
      if (screen != null) screens.show(screen);
    }

    // Back on the play screen leaves its level: a car lost or items collected after that finish nothing.
    void back() {
      if (screens.current.fold(false, s => s == play)) playing = false;
      screens.back();
    }

    // A level is played in this scene: the world's car starts afresh at its start point, the level's items anew.
    void startLevel(LevelId id) {
      // In advanced mode each start costs fuel; with none left, the player is sent to level select
      // with the refill panel instead.
      if (world.advancedMode) {
        if (fuel.currentFuel.value <= 0) {
          show(levelSelect);
          (levelSelect as LevelSelectScreenAdvanced.Init)?.showRefillPanel();
          return;
        }
        fuel.useFuel();
      }
      // Remembered for restart, next level and marking completion.
      level = id;
      playing = true;
      // The previous car and items are destroyed, so only one of each exists at a time.
      if (car) Destroy(car.gameObject);
      car = Instantiate(world.carPhysics, carStartPoint.position, carStartPoint.rotation);
      // The car speed upgrade's value is passed as the boost, so max speed scales with the upgrade
      // level.
      car.init(
        true, world.playerStartingHp, new CarInitData(upgradeModels.carSpeed.currentLevel.value.data.carSpeed).some()
      );
      foreach (var part in car.GetComponentsInChildren<CarPartSprites>()) part.init();
      if (levelItems) Destroy(levelItems.gameObject);
      var items = levelItems = Instantiate(levelItemsPrefab);
      // Items from an earlier run may still complete after a restart; comparing with levelItems
      // lets only the current run's items win the level.
      items.allItemsCollected.strict.onComplete(_ => { if (playing && levelItems == items) finishLevel(true); });
      show(play);
    }

    void finishLevel(bool won) {
      playing = false;
      // Only a win marks the level completed in the world model.
      if (won) worldModel.levelCompleted(level);
      // The last argument is true only for the first level ever finished, since the preference is
      // set right after.
      levelFinished.prepareForShowing(
        level, new LevelCompletedNormalData(new LevelCompletedCommonData(won)), !levelFinishedOnce.value
      );
      levelFinishedOnce.value = true;
      show(levelFinished);
    }

    // A touch on the grid mines the block there, or places the selected block type on an empty cell.
    public void touch(Vector3 worldPos) {
      // Any new touch first interrupts mining in progress.
      if (mining.isSome) stopMining(BlockActionIndicator.CompletionState.Interrupted);
      var pos = grid.worldToGridPos(worldPos);
      // The loop body always returns, so only the first block found is handled and an occupied
      // cell never falls through to place.
      foreach (var block in grid.getBlock(pos)) {
        foreach (var mineable in block.blockType.mineable.value) {
          // Mining needs both a mineable setting and a destroyable type; otherwise the indicator
          // shows Invalid.
          if (block.blockType.destroyable) {
            miningCell = pos;
            mining = StartCoroutine(mine(block, mineable)).some();
            return;
          }
        }
        blockActionIndicator.invokeCompletion(BlockActionIndicator.CompletionState.Invalid);
        return;
      }
      place(pos);
    }

    void place(Point2D pos) {
      // Placing uses the selected type and needs at least costToPlace of it held; no selection or
      // too few blocks shows Invalid.
      foreach (var type in blockInventory.currentlySelectedBlockType.value) {
        if (blockInventory.amountOfBlocks(type) >= type.costToPlace) {
          blockInventory.consumeBlocks(type, type.costToPlace);
          var block = Instantiate(type.baseBlock, grid.gridToWorldPos(pos), Quaternion.identity);
          // The new block gets the grid and upgrades first, and then the tutorial sees the
          // placement.
          block.invokeOnPlaced(grid, upgradeModels);
          foreach (var tutorial in placingTutorial.value) tutorial.invokeEventsOnBlock(pos, grid);
          return;
        }
      }
      blockActionIndicator.invokeCompletion(BlockActionIndicator.CompletionState.Invalid);
    }

    IEnumerator mine(Block block, BlockType.Mineable mineable) {
      var tool = mineable.mineableWith;
      // Mining time is the block's hp divided by the tool's speed multiplier; e.g. hp 3 with
      // multiplier 1.5 takes 2 seconds.
      var seconds = mineable.blockHp / toolModel(tool).currentLevel.value.data.miningSpeedMultiplier;
      blockActionIndicator.setPosition(block.transform.position);
      blockActionIndicator.invokeStart(tool);
      blockActionIndicator.startBreakingIndicator();
      blockActionIndicator.startMiningVFX(block, tool);
      // Progress climbs frame by frame toward 1 and is then set to exactly 1.
      for (var passed = 0f; passed < seconds; passed += Time.deltaTime) {
        blockActionIndicator.updatePercentage(new Percentage(passed / seconds));
        yield return null;
      }
      blockActionIndicator.updatePercentage(new Percentage(1));
      // Cleared before completion, so a later release or touch does not try to stop this finished
      // coroutine.
      mining = Option<Coroutine>.None;
      blockActionIndicator.invokeCompletion(BlockActionIndicator.CompletionState.Completed);
      block.onBlockMinedEvent.invoke();
      Destroy(block.gameObject);
      foreach (var obtainable in mineable.obtainableBlock.value) {
        var type = obtainable.blockType;
        // Room is the cap minus what is held, clamped at zero before the uint cast; e.g. cap 10
        // with 8 held gives 2.
        var room = (uint) Mathf.Max(
          0, (int) maxInInventory(type, upgradeModels.backpack.currentLevel.value.data.inventorySizeMultiplier)
             - (int) blockInventory.amountOfBlocks(type)
        );
        // At most the room is added; e.g. room 2 with a mine value of 5 adds 2 and, since room is
        // below 5, also spawns the full-inventory effect.
        if (room > 0) blockInventory.addBlocks(type, Math.Min(room, mineable.singleMineValue));
        if (room < mineable.singleMineValue)
          foreach (var effect in obtainable.inventoryIsFullEffect.value)
            Instantiate(effect, block.transform.position, Quaternion.identity);
      }
    }

    /// <summary>
    /// The completion state is reported even when no coroutine was running.
    /// </summary>
    void stopMining(BlockActionIndicator.CompletionState state) {
      foreach (var coroutine in mining) StopCoroutine(coroutine);
      mining = Option<Coroutine>.None;
      blockActionIndicator.invokeCompletion(state);
    }

    /// <summary>
    /// The product is truncated; e.g. base 15 with multiplier 1.5 gives 22.
    /// </summary>
    static uint maxInInventory(BlockType type, float inventorySizeMultiplier) =>
      (uint) (type.maxSizeInInventory * inventorySizeMultiplier);

    /// <summary>
    /// Any tool other than the first four maps to the lava bucket model.
    /// </summary>
    UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> toolModel(MiningTools.MiningTool tool) {
      switch (tool) {
        case MiningTools.MiningTool.Pickaxe: return upgradeModels.pickaxe;
        case MiningTools.MiningTool.Axe: return upgradeModels.axe;
        case MiningTools.MiningTool.Shovel: return upgradeModels.shovel;
        case MiningTools.MiningTool.WaterBucket: return upgradeModels.waterBucket;
        default: return upgradeModels.lavaBucket;
      }
    }

    void onScreenEvent(ScreenEvent e) {
      // The following number in the same world, used only if the world model allows playing it.
      var next = new LevelId(level.world, new LevelNumber(level.level.value + 1));
      // Only the first matching event type is handled; Next falls back to level select when the
      // next level cannot be played.
      if (e is ScreenEventRestartClicked) startLevel(level);
      else if (e is ScreenEventNextLevelClicked && worldModel.canPlayLevel(next)) startLevel(next);
      else if (e is ScreenEventNextLevelClicked || e is ScreenEventContinueClicked) show(levelSelect);
      else if (e is ScreenEventHomeClicked) show(start);
      else if (e is ScreenEventBackClicked) back();
      else if (e is ScreenEventNoAdsClicked) show(noAds);
      else if (e is ScreenEventMoreGamesClicked more)
        foreach (var game in more.game) StartScreen.openUrl(game.app.url, analytics);
      if (!(e is ScreenEventRefillClicked refill)) return;
      switch (refill.mode) {
        case ScreenEventRefillClicked.Mode.Free:
          // A free refill fills the fuel only when the fuel model allows free refills.
          if (fuel.freeRefills) fuel.fullRefill();
          break;
        case ScreenEventRefillClicked.Mode.Buy:
          purchase(fuelRefillIAP, fuel.fullRefill);
          break;
        case ScreenEventRefillClicked.Mode.WatchAd:
          // A rewarded ad gives fuel only if the video was watched to completion.
          foreach (var result in ads.showRewarded(refill.screenName))
            result.videoWatched.onComplete(watched => { if (watched) fuel.gotFuel(); });
          break;
      }
    }

    /// <summary>
    /// Only a Paid result sets and saves somethingPurchased and then runs onPaid; any other result
    /// does nothing.
    /// </summary>
    void purchase(IAPDefinition iap, Action onPaid) =>
      iab.purchase(iap).onComplete(result => {
        if (result != PurchaseResult.Paid) return;
        somethingPurchased.value = true;
        somethingPurchased.save();
        onPaid();
      });

    // Each part is the quad of its cell, showing that cell of the puzzle's texture, and starts at a random place in
    // the puzzle zone: the same seed, the same layout.
    void createPuzzle() {
      // Parts are square, sized from the world height over the row count; e.g. height 6 and 3 rows
      // give 2-unit parts.
      var size = puzzle.puzzleWorldHeight / puzzle.puzzleRowCount;
      var rng = puzzle.seed.fold(() => Rng.now, seed => new Rng(seed));
      // All parts share one unlit material showing the puzzle texture.
      var material = new Material(Shader.Find("Unlit/Texture")) { mainTexture = puzzle.texture };
      for (var y = 0; y < puzzle.puzzleRowCount; y++)
      for (var x = 0; x < puzzle.puzzleColumnCount; x++) {
        // Each part maps to its own cell of the texture; e.g. in a 4 by 2 puzzle, cell (1, 1)
        // starts at uv (0.25, 0.5) and spans (0.25, 0.5).
        var uv = new Vector2((float) x / puzzle.puzzleColumnCount, (float) y / puzzle.puzzleRowCount);
        var uvSize = new Vector2(1f / puzzle.puzzleColumnCount, 1f / puzzle.puzzleRowCount);
        // Corners run bottom-left, top-left, top-right, bottom-right, matched by the uvs and split
        // into two triangles.
        var mesh = new Mesh {
          vertices = new[] {
            new Vector3(-size / 2, -size / 2, 0), new Vector3(-size / 2, size / 2, 0),
            new Vector3(size / 2, size / 2, 0), new Vector3(size / 2, -size / 2, 0)
          },
          uv = new[] { uv, uv + new Vector2(0, uvSize.y), uv + uvSize, uv + new Vector2(uvSize.x, 0) },
          triangles = new[] { 0, 1, 2, 0, 2, 3 }
        };
        // The slot position is the centre of the part's cell; e.g. cell (1, 0) slots at (1.5, 0.5)
        // times size.
        var part = new DraggablePuzzlePart.Init(
          Instantiate(puzzlePartPrefab, puzzleZone), new Point2D(x, y), mesh,
          new Vector2((x + 0.5f) * size, (y + 0.5f) * size), puzzleZone, size,
          () => _puzzlePartsSlotted.value++, () => { }, () => { }
        );
        part.backing.renderer.sharedMaterial = material;
        // The random start spans the whole puzzle width and height inside the zone.
        part.backing.transform.localPosition = new Vector2(
          rng.nextFloatInRange(0, puzzle.puzzleColumnCount * size), rng.nextFloatInRange(0, puzzle.puzzleWorldHeight)
        );
        tracker.track(part);
      }
    }
  }
}
