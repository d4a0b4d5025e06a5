/*
 * Holds one world's settings on a Unity component: its prefix and scene name, level count, screen
 * prefabs, sprites, player health, achievements and car list, each private serialized field
 * exposed through a read-only property. The car list comes from an asset loader built lazily from
 * the IAP data's unique id; it is cached only while the game is playing. Level labels and level
 * counts are derived from the scene name, an index offset and, when present, the block-built level
 * list. Achievements have to be initialised with init() before getAchievements can match them by
 * level number.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.Cars.assets;
using Assets.Code.Daily;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.PlayUI;
using Code.LevelBlocks;
using com.tinylabproductions.TLPGame;
using com.tinylabproductions.TLPGame.LocalNotifications;
using com.tinylabproductions.TLPGame.Purchases;
using com.tinylabproductions.TLPLib.Collection;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Data.scenes;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Logger;
using com.tinylabproductions.TLPLib.ResourceReference;
using com.tinylabproductions.TLPLib.unity_serialization;
using com.tinylabproductions.TLPLib.Utilities;
using com.tinylabproductions.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;
using static com.tinylabproductions.TLPLib.Functional.F;

namespace Assets.Code {
  [AdvancedInspector.AdvancedInspectorAttribute(true)]
  public class WorldBinding : MonoBehaviour, IMB_OnValidate {
    const string GROUP_SOUNDS = "Sounds";

    /// <summary>
    /// A non-generic subclass of UnityOption&lt;BackgroundColors&gt;, so the serializer has a
    /// concrete type; the parameterless constructor leaves the base default and the other one sets
    /// the initial value.
    /// </summary>
    [Serializable] public class UnityOptionBackgroundColors : UnityOption<BackgroundColors> {
      [PublicAPI] public UnityOptionBackgroundColors() { }
      [PublicAPI] public UnityOptionBackgroundColors(Option<BackgroundColors> value) : base(value) { }
    }

    #region parameters

    /// <summary>
    /// Doubles as the default scene name through sceneName, so editing it also changes every
    /// generated level label.
    /// </summary>
    [SerializeField, NotNull, Inspect(InspectorLevel.Advanced), Help(HelpType.Error, "This should never be changed after first release.")]
    [UniqueValue("World prefix")]
    string _prefix;

    [Inspect, ReadOnly, Help(HelpType.Info, "Prefix can be edited in advanced mode.\nIt is used in analytics and playerPrefs.")]
    public string prefix => _prefix;

    [SerializeField] bool useCustomSceneName;
    [SerializeField, NotNull, Inspect(nameof(customSceneNameEnabled))] string _sceneName;

    [Inspect, ReadOnly]
    public string sceneName => useCustomSceneName ? _sceneName : prefix;

    [Serializable] public class BackgroundColors {
      public Color 
        blackBackgroundColor = new Color(1, 1, 1, 0.6f), 
        whiteBackgroundColor = Color.white;
    }

    [FormerlySerializedAs("backgroundColors"), SerializeField, NotNull]
    UnityOptionBackgroundColors _backgroundColors = new UnityOptionBackgroundColors(some(new BackgroundColors()));

    public UnityOptionBackgroundColors backgroundColors => _backgroundColors;

    [FormerlySerializedAs("levelsFromBlocks"), SerializeField, NotNull]
    LevelsFromBlocksOpt _levelsFromBlocks;

    public LevelsFromBlocksOpt levelsFromBlocks => _levelsFromBlocks;

    [Serializable] public class LevelsFromBlocksOpt : UnityOption<LevelsFromBlocks> { }

    /// <summary>
    /// When this option is set, numberOfLevels becomes the length of levels and the serialized
    /// _numberOfLevels is ignored.
    /// </summary>
    [Serializable] public class LevelsFromBlocks {
      public RuntimeSceneRef worldDataScene;
      [Help(HelpType.Info, "If this is false, removes all enemy bikers from the blocks. This is needed if the game does not have biker textures.")]
      public bool supportsEnemyBikers = true;
      [Collection(AlwaysExpanded = true)] public LevelFromBlocks[] levels;
    }

    [Serializable]
    public class LevelFromBlocks {
      [Collection(AlwaysExpanded = true), Expandable(AlwaysExpanded = true)] 
      public BlockData[] blocks;

      LevelFromBlocks() { }

      public LevelFromBlocks(BlockData[] blocks) { this.blocks = blocks; }
      
      [Serializable] public class LevelBlockBindingSceneRef : RuntimeSceneRefWithComponent<LevelBlockBinding> {
        public LevelBlockBindingSceneRef(UnityEngine.Object o) : base(o) { }
      }

      /// <summary>
      /// Wraps any Unity object as a block scene reference with a zero offset.
      /// </summary>
      public static BlockData fromBlock(UnityEngine.Object block) => 
        new BlockData(new LevelBlockBindingSceneRef(block));

      [Serializable] public class BlockData {
        [Expandable(AlwaysExpanded = true)]
        public LevelBlockBindingSceneRef scene;
        public Vector2 offset;

        /// <summary>
        /// Leaves both fields unset; the public constructor instead defaults offset to (0, 0) when
        /// none is given.
        /// </summary>
        BlockData() { }
        public BlockData(LevelBlockBindingSceneRef scene, Vector2 offset = new Vector2()) {
          this.scene = scene;
          this.offset = offset;
        }
      }
    }

    public enum CameraSpeedZoomMode : byte {
      [UsedImplicitly]
      Normal = 0,
      OnlyX = 1,
    }

    /// <summary>
    /// Starting health with an optional cap; a None maxHP means no limit is carried with it.
    /// </summary>
    public struct PlayerHp : IEquatable<PlayerHp> {
      public readonly uint hp;
      public readonly Option<uint> maxHP;

      public PlayerHp(uint hp, Option<uint> maxHP) {
        this.hp = hp;
        this.maxHP = maxHP;
      }

      public override string ToString() => $"PlayerHp(hp: {hp}, maxHP: {maxHP})";

      /// <summary>
      /// Combines hp and maxHP with the 397 multiplier; unchecked lets the multiplication wrap
      /// instead of throwing on overflow.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = (int) hp;
          hashCode = (hashCode * 397) ^ maxHP.GetHashCode();
          return hashCode;
        }
      }

      public bool Equals(PlayerHp other) => 
        hp == other.hp && maxHP.Equals(other.maxHP);
      /// <summary>
      /// Only a boxed PlayerHp can be equal; null or any other type returns false.
      /// </summary>
      public override bool Equals(object obj) => 
        !ReferenceEquals(null, obj) && obj is PlayerHp && Equals((PlayerHp) obj);
      public static bool operator ==(PlayerHp left, PlayerHp right) => left.Equals(right);
      public static bool operator !=(PlayerHp left, PlayerHp right) => !left.Equals(right);
    }

    [HideInInspector]
    public readonly LazyVal<IAssetLoader<CarsGroup>> carsGroupLoader;

    /// <summary>
    /// The lambda reads _iapData.uniqueId only when the loader is first forced, not while the
    /// constructor runs; the asset lives under the generated resources directory in "World Cars".
    /// </summary>
    protected WorldBinding() {
      carsGroupLoader = lazy<IAssetLoader<CarsGroup>>(() => new AssetLoader<CarsGroup>(
        _iapData.uniqueId, "World Cars", BuildPaths.GENERATED_RESOURCES_DIR / "World Cars"
      ));
    }

    /// <summary>
    /// Editor range is 1 to 12; read back through unlockedCarCount.
    /// </summary>
    [FormerlySerializedAs("unlockedCars"), UnityEngine.Range(1, 12), SerializeField] int _unlockedCars = 4;
    /// <summary>
    /// Play-mode cache for cars; null until the first read while the application is playing.
    /// </summary>
    Nullable<NonEmpty<ImmutableList<CarBinding>>> __cars;

    /// <summary>
    /// Loads the car group synchronously and throws, naming the world and resource path, if it
    /// holds no cars.
    /// </summary>
    NonEmpty<ImmutableList<CarBinding>> cars__UNCACHED => carsGroupLoader.strict.loadSync().cars
      .ToImmutableList().toNonEmpty().getOrThrow(
        $"Generated car list should not be empty for world {name} @ {carsGroupLoader.strict.assetRuntimeResourcePath}!"
      );

    /// <summary>
    /// While playing, the first read fills __cars and later reads reuse it; outside play mode every
    /// read loads again, so editor changes to the car group are picked up.
    /// </summary>
    public NonEmpty<ImmutableList<CarBinding>> cars =>
      (Application.isPlaying ? (__cars = __cars ?? cars__UNCACHED) : cars__UNCACHED).Value;

    public int unlockedCarCount => _unlockedCars;
    public Sprite worldSelectPlayIcon => optionalPlayIconWorldSelect.getOrElse(commonParams.playIcon);

    [Inspect, UsedImplicitly]
    void inspectorPrintTitleToConsole() => Log.d.info($"world: {this.name}, title: {iapData.defaultLanguageListing.title}");

    [SerializeField, NotNull]
    Daily.NotificationTextsLists localNotificationTexts;

    /// <summary>
    /// Each read may return a different pair; the two literal strings are passed on to
    /// randomLocalNotificationText with the lists.
    /// </summary>
    public NotificationTexts notificationTexts =>
      localNotificationTexts.randomLocalNotificationText("New world unlocked!", "Click on me and see it now.");

    [SerializeField, NotNull, Help(HelpType.Info,
      "If this is set, players have health in game."
    )] UnityOptionInt _playerStartingHp;
    /// <summary>
    /// Shows the max HP field in the inspector only when a starting HP is set.
    /// </summary>
    bool displayMaxHp => _playerStartingHp.isSome;
    [SerializeField, NotNull, Inspect(nameof(displayMaxHp))] UnityOptionInt _playerMaxHp;

    /// <summary>
    /// Returns None when no starting HP is set. A value below 1 is logged as an error and raised to
    /// 1, e.g. 0 gives PlayerHp(hp: 1); max HP is copied as given, cast to uint.
    /// </summary>
    public Option<PlayerHp> playerStartingHp {
      get {
        var __hp = _playerStartingHp.value;
        if (__hp.isSome) {
          var _hp = __hp.get;
          if (_hp < 1) {
            Log.d.error($"{nameof(playerStartingHp)} for {name} is less than 1!");
            _hp = 1;
          }
          var hp = (uint) _hp;
          var maxHP = _playerMaxHp.value;
          return new PlayerHp(hp, maxHP.map(i => (uint) i)).some();
        }
        else return Option<PlayerHp>.None;
      }
    }
    #endregion parameters

    #region achivements
    [Serializable, Expandable(AlwaysExpanded = true)] public class LevelAchievments {
      [DisplayAsParent]
      public RuntimeSceneRef sceneRef;
      /// <summary>
      /// Stays at -2 until init() runs; parseLevelNumber gives -1 when the scene name is empty.
      /// </summary>
      public LevelNumber levelNumber { get; set; } = new LevelNumber(-2);

      [DisplayAsParent(false)]
      public Achievment achievement1 = new Achievment();
      [DisplayAsParent(false)]
      public Achievment achievement2 = new Achievment();

      public void init() {
        this.levelNumber = this.parseLevelNumber();
      }

      /// <summary>
      /// Takes the last space-separated token of the scene name, e.g. "Desert Level 7" gives 7;
      /// int.Parse throws if that token is not an integer.
      /// </summary>
      LevelNumber parseLevelNumber() {
        return new LevelNumber(!this.sceneRef.sceneName.name.isEmpty()
          ? int.Parse(this.sceneRef.sceneName.name.Split(' ').Last())
          : -1
        );
      }

      /// <summary>
      /// Parses the scene name again instead of reading levelNumber, so it shows the parsed number
      /// even before init().
      /// </summary>
      public override string ToString() {
        return $"Level: [{this.parseLevelNumber()}], 1: {this.achievement1}, 2: {this.achievement2}";
      }
    }

    [Serializable, AdvancedInspector.AdvancedInspectorAttribute(true)]
    public class Achievment {
      public AchievementType type;
      [Inspect(nameof(hasValue))]
      public int value;

      /// <summary>
      /// STAR achievements carry no value, so the value field is hidden for them in the inspector
      /// and in ToString.
      /// </summary>
      bool hasValue => type != AchievementType.STAR;

      public override string ToString() {
        var end = hasValue ? $": {value}" : "";
        return $"[{type}{end}]";
      }

      /// <summary>
      /// Adds a plural "s" only when value is above 1, e.g. BACKFLIPS with 3 gives "Do 3 Backflips"
      /// and with 1 gives "Do 1 Backflip"; TIME formats value with the finish screen's time format,
      /// and an unlisted type throws.
      /// </summary>
      public string description() {
        var post = value > 1 ? "s" : "";
        switch (this.type) {
          case AchievementType.TIME:
            return $"Complete level in {LevelFinishedScreenAdvanced.Init.timeFormat(value, false)}";
          case AchievementType.STAR: return $"Find special star";
          case AchievementType.BACKFLIPS: return $"Do {value} Backflip{post}";
          case AchievementType.FRONTFLIPS: return $"Do {value} Frontflip{post}";
          default: throw new ArgumentOutOfRangeException();
        }
      }
    }

    public enum AchievementType {
      TIME,
      STAR,
      BACKFLIPS,
      FRONTFLIPS
    }
    #endregion achivements

    bool customSceneNameEnabled => useCustomSceneName;

    public PermanentIAP iapData => _iapData;
    bool isAdvanced => advancedMode;

    public LevelFinishedScreenNormal finishScreenPrefab => _finishScreenPrefab;
    public LevelSelectScreen levelSelectScreenPrefab => _levelSelectScreenPrefab;
    public CarSelectScreenNormal carSelectScreenPrefab => _carSelectScreenPrefab;
    public Screens.PlayUI.PlayUI playUIPrefab => _playUIPrefab;

    public GraphicStyle worldButtonTextStyle => _worldButtonTextStyle;

    public GraphicStyle levelNumberStyle => _levelNumberStyle;

    public Sprite levelButtonImage => _levelButtonImage;

    public Sprite worldButton => _worldButton;

    public Option<Sprite> optionalPlayIconWorldSelect =>
      _optionalPlayIconWorldSelect.opt();
    public Option<Sprite> optionalLockIconLevelSelect =>
      _optionalLockIconLevelSelect.opt();
    public Sprite lockIcon => _lockIcon;

    public BaseCar carPhysics => _carPhysics;

    public Vector3 menuCameraPosition => _menuCameraPosition;

    public Option<AudioMixerGroup> backgroundAudioGroup => F.opt(commonParams.optionalBackgroundAudioGroup);

    public Option<AudioMixerSnapshot> defaultAMSnapshot => F.opt(commonParams.optionalDefaultAMSnapshot);

    public bool advancedMode => _advancedMode;

    public bool alwaysUnlocked => _alwaysUnlocked;

    /// <summary>
    /// Block-built levels take precedence; without them the serialized count, 12 by default, is
    /// used.
    /// </summary>
    public int numberOfLevels => _levelsFromBlocks.value.map(lb => lb.levels.Length).getOrElse(_numberOfLevels);

    /// <summary>
    /// Yields one label per level from 1 to numberOfLevels inclusive; virtual, so a subclass can
    /// supply another set.
    /// </summary>
    public virtual IEnumerable<SceneName> getAllLevelLabels() {
      for (var level = 1; level <= numberOfLevels; level++) {
        yield return getLevelLabel(new LevelNumber(level));
      }
    }
    /// <summary>
    /// Adds levelIndexOffset to the level value, e.g. scene name "Desert", level 3 and offset 10
    /// give "Desert Level 13".
    /// </summary>
    public SceneName getLevelLabel(LevelNumber level) => new SceneName($"{sceneName} Level {level.value + levelIndexOffset}");

    public Color worldButtonLockEffectColor => _worldButtonLockEffectColor;

    /// <summary>
    /// Parses level numbers only in advanced mode; otherwise each entry keeps levelNumber -2.
    /// </summary>
    public void init() {
      if (isAdvanced) {
        foreach (var t in this.achievements) {
          t.init();
        }
      }
    }

    /// <summary>
    /// Compares each entry's levelNumber with levelId cast to LevelNumber. With no match it logs a
    /// warning, when warnings are enabled, and returns a fresh LevelAchievments holding default
    /// achievements, so callers never get null.
    /// </summary>
    public LevelAchievments getAchievements(LevelId levelId) {
      return achievements.find(a => a.levelNumber == (LevelNumber) levelId)
        .getOrElse(() => {
          if (Log.d.isWarn()) Log.d.warn($"No achievements for {levelId}!");
          return new LevelAchievments();
        });
    }

    /// <summary>
    /// Editor validation is handed on to the IAP data.
    /// </summary>
    public void OnValidate() => iapData.onValidate();

    /// <summary>
    /// The FormerlySerializedAs names on this and the following fields let values saved under older
    /// field names load here; removing one drops values still stored under that name.
    /// </summary>
    [FormerlySerializedAs("finishScreenPrefab"), SerializeField, NotNull]
    LevelFinishedScreenNormal _finishScreenPrefab;

    [FormerlySerializedAs("levelSelectScreenPrefab"), SerializeField, NotNull]
    LevelSelectScreen _levelSelectScreenPrefab;

    [FormerlySerializedAs("carSelectScreenPrefab"), SerializeField, NotNull]
    CarSelectScreenNormal _carSelectScreenPrefab;

    [FormerlySerializedAs("playUIPrefab"), SerializeField, NotNull]
    Screens.PlayUI.PlayUI _playUIPrefab;

    [FormerlySerializedAs("worldButtonTextStyle"), FormerlySerializedAs("worldTextStyle"), SerializeField, NotNull]
    GraphicStyle _worldButtonTextStyle;

    [FormerlySerializedAs("levelNumberStyle"), FormerlySerializedAs("LBTextStyle"), FormerlySerializedAs("LevelNumberStyle"), FormerlySerializedAs("levelButtonStyle"), SerializeField, NotNull]
    GraphicStyle _levelNumberStyle;

    [FormerlySerializedAs("levelButtonImage"), SerializeField, NotNull]
    Sprite _levelButtonImage;

    [FormerlySerializedAs("worldButton"), SerializeField, NotNull]
    Sprite _worldButton;

    [FormerlySerializedAs("optionalPlayIconWorldSelect"), SerializeField, CanBeNull]
    Sprite _optionalPlayIconWorldSelect;

    [FormerlySerializedAs("lockIcon"), SerializeField, NotNull]
    Sprite _lockIcon;

    [FormerlySerializedAs("lockIconLevelSelect"), SerializeField, CanBeNull]
    Sprite _optionalLockIconLevelSelect;

    [FormerlySerializedAs("customCar"), FormerlySerializedAs("carPhysics"), SerializeField, NotNull]
    BaseCar _carPhysics;

    [FormerlySerializedAs("advancedMode"), SerializeField]
    bool _advancedMode;

    [FormerlySerializedAs("alwaysUnlocked"), SerializeField]
    bool _alwaysUnlocked;

    /// <summary>
    /// Shown only in advanced mode, which is also the only mode where init() parses their level
    /// numbers.
    /// </summary>
    [Inspect(nameof(isAdvanced)), SerializeField, NotNull]
    List<LevelAchievments> achievements;

    /// <summary>
    /// Defaults to 0; added to every level number in getLevelLabel.
    /// </summary>
    [SerializeField]
    int levelIndexOffset;

    [FormerlySerializedAs("iapData"), SerializeField, NotNull]
    PermanentIAP _iapData;

    [SerializeField, NotNull, AdvancedInspector.Group(GROUP_SOUNDS)]
    CarAudioSickDataSOOption _sickCarAudioData;
    /// <summary>
    /// Exposes the serialized option as an Option through its conversion.
    /// </summary>
    public Option<SickCarAudioData> sickCarAudioData => _sickCarAudioData;

    [FormerlySerializedAs("worldButtonLockEffectColor"), FormerlySerializedAs("lockColor"), SerializeField] Color _worldButtonLockEffectColor;
    [SerializeField, NotNull] WorldCommonParams _commonParams;

    public WorldCommonParams commonParams => _commonParams;

    [SerializeField] Vector3 _menuCameraPosition = new Vector3(0, 0, -20);

    [FormerlySerializedAs("numberOfLevels")] [SerializeField] int _numberOfLevels = 12;
  }

  /// <summary>
  /// A world background that is either a single sprite or a GameObject; the sprite case is shown as
  /// "Single Sprite".
  /// </summary>
  [Serializable] public class WorldBackgroundBinding : UnityEither<Sprite, GameObject> {
    protected override Description isADescription { get; } = new Description("Single Sprite");
  }
}
