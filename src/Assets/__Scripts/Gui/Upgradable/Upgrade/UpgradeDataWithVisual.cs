/*
 * Defines the per-level data types that upgradable assets hold. Each data class extends a base
 * that carries a sprite and reports through asPurchasable whether it also has its own purchase
 * price: the backpack, car speed, car jump height and mining-speed types return None, and the rest
 * return Some with their serialized Purchasable. Every data class is paired with an empty
 * LevelData subclass that UpgradableSO subclasses take as their level type. All fields are private
 * serialized values exposed only through getters, so they are set in the inspector and read-only
 * in code.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.validations;

#pragma warning disable 649

/// <summary>
/// Callers read the sprite through visual and decide on purchase handling through asPurchasable
/// without knowing the concrete data type.
/// </summary>
public abstract class UpgradeDataWithVisual {
  [SerializeField, NotNull]
  Sprite _visual;

  public Sprite visual { get { return _visual; } }

  public abstract Option<Purchasable> asPurchasable { get; }
}

[Serializable]
public struct Purchasable {
  [SerializeField]
  int _purchasePrice;

  public int purchasePrice { get { return _purchasePrice; } }
}

[Serializable]
public class BackpackUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  float _inventorySizeMultiplier;

  public override Option<Purchasable> asPurchasable { 
    get { 
      // Backpack is always std bought upgrade.
      return Option<Purchasable>.None;
    } 
  }

  public float inventorySizeMultiplier { get { return _inventorySizeMultiplier; } }
}

[Serializable]
public class BackpackUpgradeDataWithPrice : LevelData<BackpackUpgradeData> {}

[Serializable]
public class CarSpeedUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  float _carSpeed;

  public override Option<Purchasable> asPurchasable { 
    get { 
      // Car speed is always std bought, otherwise 
      // you wouldn't be able get car to mine lava. 
      return Option<Purchasable>.None;
    } 
  }

  public float carSpeed { get { return _carSpeed; } }
}

[Serializable]
public class CarSpeedUpgradeDataWithPrice : LevelData<CarSpeedUpgradeData> {}

[Serializable]
public class CarJumpHeightUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  float _carJumpForce;

  public override Option<Purchasable> asPurchasable { 
    get { 
      // Car jump height is always std bought, otherwise 
      // you wouldn't be able climb over stuff easily. 
      return Option<Purchasable>.None;
    } 
  }

  public float carJumpForce { get { return _carJumpForce; } }
}

[Serializable]
public class CarJumpHeightUpgradeDataWithPrice : LevelData<CarJumpHeightUpgradeData> {}

[Serializable]
public class MiningSpeedData : UpgradeDataWithVisual {
  [SerializeField]
  float _miningSpeedMultiplier;

  public override Option<Purchasable> asPurchasable { 
    get { 
      // Mining speed is always std bought upgrade.
      return Option<Purchasable>.None;
    } 
  }

  public float miningSpeedMultiplier { get { return _miningSpeedMultiplier; } }
}

[Serializable]
public class MiningSpeedDataWithPrice : LevelData<MiningSpeedData> {}

/// <summary>
/// This and every data class after it serializes its own Purchasable and returns it wrapped in
/// Some, so each of its levels has both a LevelData price and a purchase price.
/// </summary>
[Serializable]
public class TntUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  float _priceMultiplier;

  [SerializeField]
  Purchasable _purchasable;

  public override Option<Purchasable> asPurchasable { get { return F.some(_purchasable); } }
  public float priceMultiplier { get { return _priceMultiplier; } }
  /// <summary>
  /// Gives the same struct as asPurchasable, but without the Option wrapper.
  /// </summary>
  public Purchasable purchasable { get { return _purchasable; } }
}

[Serializable]
public class TntUpgradeDataWithPrice : LevelData<TntUpgradeData> {}

[Serializable]
public class NukeUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  float _explosionSizeMultiplier;

  [SerializeField]
  Purchasable _purchasable;

  public override Option<Purchasable> asPurchasable { get { return F.some(_purchasable); } }
  public float explosionSizeMultiplier { get { return _explosionSizeMultiplier; } }
  public Purchasable purchasable { get { return _purchasable; } }
}

[Serializable]
public class NukeUpgradeDataWithPrice : LevelData<NukeUpgradeData> {}

/// <summary>
/// Shared by the lava-bomb and water-bomb assets; the uint fields keep the spawn count and the
/// radius from being negative.
/// </summary>
[Serializable]
public class ItemBombUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  uint _amountSpawnedFromExplosion;

  [SerializeField]
  uint _explosionRadius;

  [SerializeField]
  Purchasable _purchasable;

  public override Option<Purchasable> asPurchasable { get { return F.some(_purchasable); } }
  public uint amountSpawnedFromExplosion { get { return _amountSpawnedFromExplosion; } }
  public uint explosionRadius { get { return _explosionRadius; } }
  public Purchasable purchasable { get { return _purchasable; } }
}

[Serializable]
public class ItemBombUpgradeDataWithPrice : LevelData<ItemBombUpgradeData> {}

[Serializable]
public class GoldenDuckUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  float _spawnRate;

  [SerializeField]
  uint _eggsToSpawn;

  [SerializeField]
  Purchasable _purchasable;

  public override Option<Purchasable> asPurchasable { get { return F.some(_purchasable); } }
  public float spawnRate { get { return _spawnRate; } }
  public uint eggsToSpawn { get { return _eggsToSpawn; } }
  public Purchasable purchasable { get { return _purchasable; } }
}

[Serializable]
public class GoldenDuckUpgradeDataWithPrice : LevelData<GoldenDuckUpgradeData> {}

/// <summary>
/// Unlike the other data types, its payload is a Code.Blocks.Creature value rather than a number.
/// </summary>
[Serializable]
public class CreatureSpawnerUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  Code.Blocks.Creature _creatureAddedToSpawnRoster;

  [SerializeField]
  Purchasable _purchasable;

  public override Option<Purchasable> asPurchasable { get { return F.some(_purchasable); } }
  public Code.Blocks.Creature creatureAddedToSpawnRoster 
    { get { return _creatureAddedToSpawnRoster; } }
  public Purchasable purchasable { get { return _purchasable; } }
}

[Serializable]
public class CreatureSpawnerUpgradeDataWithPrice : LevelData<CreatureSpawnerUpgradeData> {}

/// <summary>
/// Used by both the rocket and the drill assets; each level pairs a uint block count with a
/// Duration waited before each block.
/// </summary>
[Serializable]
public class RocketUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  uint _amountOfBlocksToDestroyInItsWay;

  [SerializeField]
  Duration _timeToWaitBeforeEachBlock;

  [SerializeField]
  Purchasable _purchasable;

  public override Option<Purchasable> asPurchasable { get { return F.some(_purchasable); } }
  public uint amountOfBlocksToDestroyInItsWay 
    { get { return _amountOfBlocksToDestroyInItsWay; } }
  public Duration timeToWaitBeforeEachBlock { get { return _timeToWaitBeforeEachBlock; } }
  public Purchasable purchasable { get { return _purchasable; } }
}

[Serializable]
public class RocketUpgradeDataWithPrice : LevelData<RocketUpgradeData> {}

/// <summary>
/// Its one setting is a uint radius, so it cannot be negative.
/// </summary>
[Serializable]
public class SpongeUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  uint _blockSuctionRadius;

  [SerializeField]
  Purchasable _purchasable;

  public override Option<Purchasable> asPurchasable { get { return F.some(_purchasable); } }
  public uint blockSuctionRadius { get { return _blockSuctionRadius; } }
  public Purchasable purchasable { get { return _purchasable; } }
}

[Serializable]
public class SpongeUpgradeDataWithPrice : LevelData<SpongeUpgradeData> {}

/// <summary>
/// Pairs a Duration with two float settings, and floats accept negative values from the inspector.
/// </summary>
[Serializable]
public class TurretUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  Duration _duration;
  [SerializeField]
  float _range;
  [SerializeField]
  float _fireRate;
  [SerializeField]
  Purchasable _purchasable;

  public override Option<Purchasable> asPurchasable { 
    get { return F.some(_purchasable); } 
  }
  public Duration duration { get { return _duration; } }
  public float range { get { return _range; } }
  public float fireRate { get { return _fireRate; } }
  public Purchasable purchasable { get { return _purchasable; } }
}

[Serializable]
public class TurretUpgradeDataWithPrice : LevelData<TurretUpgradeData> {}

/// <summary>
/// Its only setting besides the purchase is a Duration lifetime.
/// </summary>
[Serializable]
public class LaserUpgradeData : UpgradeDataWithVisual {
  [SerializeField]
  Duration _lifetimeDuration;

  [SerializeField]
  Purchasable _purchasable;

  public override Option<Purchasable> asPurchasable { get { return F.some(_purchasable); } }
  public Duration lifetimeDuration { get { return _lifetimeDuration; } }
  public Purchasable purchasable { get { return _purchasable; } }
}

[Serializable]
public class LaserUpgradeDataWithPrice : LevelData<LaserUpgradeData> {}
