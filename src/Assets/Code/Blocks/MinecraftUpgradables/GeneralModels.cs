/*
 * Gathers the upgrade models for the backpack, the car, the tools and the placeable items into one
 * object, built from the upgradable definitions passed to the constructor. Each upgradable becomes
 * a typed UpgradeModel field through UpgradeModel.a, and the items passed as Pair also carry the
 * BlockType they place. The constructor then builds two generic views over those models: an
 * ordered tools array, and a purchasables dictionary that maps each model to a BlockType. Both
 * views upcast their models to UpgradeDataWithVisual so they can be handled in one uniform way.
 * The creature spawner's roster is derived reactively from its current level.
 */
namespace Code.Blocks.MinecraftUpgradables
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using com.tinylabproductions.TLPLib.Collection;
    using com.tinylabproductions.TLPLib.Reactive;
    using UnityEngine;

    /// <summary>
    /// Every field is readonly and is assigned once in the constructor; tools and purchasables are
    /// generic wrappers built from the typed fields.
    /// </summary>
    public class MinecraftUpgradeModels
    {
        public readonly UpgradeModel<BackpackUpgradeData, BackpackUpgradeDataWithPrice> backpack;
        public readonly UpgradeModel<CarSpeedUpgradeData, CarSpeedUpgradeDataWithPrice> carSpeed;
        public readonly UpgradeModel<CarJumpHeightUpgradeData, CarJumpHeightUpgradeDataWithPrice> carJumpHeight;

        /// <summary>
        /// Five tool upgrades share the MiningSpeedData type pair and differ only in the upgradable
        /// each was built from.
        /// </summary>
        public readonly UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> pickaxe;
        public readonly UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> axe;
        public readonly UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> shovel;
        public readonly UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> waterBucket;
        public readonly UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> lavaBucket;

        /// <summary>
        /// The fields from tnt onward come from Pair arguments, so each also has an entry in
        /// purchasables keyed by its generic model.
        /// </summary>
        public readonly UpgradeModel<TntUpgradeData, TntUpgradeDataWithPrice> tnt;
        public readonly UpgradeModel<NukeUpgradeData, NukeUpgradeDataWithPrice> nuke;
        public readonly UpgradeModel<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice> waterBomb;
        public readonly UpgradeModel<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice> lavaBomb;

        public readonly UpgradeModel<GoldenDuckUpgradeData, GoldenDuckUpgradeDataWithPrice> goldenDuck;
        public readonly UpgradeModel<CreatureSpawnerUpgradeData, CreatureSpawnerUpgradeDataWithPrice> creatureSpawner;

        /// <summary>
        /// Rocket and drill share the RocketUpgradeData type pair.
        /// </summary>
        public readonly UpgradeModel<RocketUpgradeData, RocketUpgradeDataWithPrice> rocket;
        public readonly UpgradeModel<RocketUpgradeData, RocketUpgradeDataWithPrice> drill;

        public readonly UpgradeModel<SpongeUpgradeData, SpongeUpgradeDataWithPrice> sponge;

        public readonly UpgradeModel<TurretUpgradeData, TurretUpgradeDataWithPrice> turret;
        public readonly UpgradeModel<LaserUpgradeData, LaserUpgradeDataWithPrice> laser;

        /// <summary>
        /// Holds the eight non-placeable upgrades, from backpack through lavaBucket, in constructor
        /// order, as generic models.
        /// </summary>
        public readonly ImmutableArray<UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>> tools;
        /// <summary>
        /// Maps the generic model of each placeable item to the BlockType from its Pair; it holds
        /// the eleven items from tnt through laser.
        /// </summary>
        public readonly Dictionary<UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>, BlockType>
            purchasables;

        // Extra

        public readonly IRxVal<NonEmpty<ImmutableArray<Creature>>> creatureSpawnRoster;

        /// <summary>
        /// The typed fields must be assigned first, because creatureSpawnRoster, tools and
        /// purchasables all read them afterwards.
        /// </summary>
        public MinecraftUpgradeModels(
            UpgradableBackpack backpack,
            UpgradableCarSpeed carSpeed, UpgradableCarJumpHeight carJumpHeight,
            UpgradablePickaxe pickaxe, UpgradableAxe axe, UpgradableShovel shovel,
            UpgradableWaterBucket waterBucket, UpgradableLavaBucket lavaBucket,
            Pair<UpgradableTnt> tnt, Pair<UpgradableNuke> nuke,
            Pair<UpgradableWaterBomb> waterBomb, Pair<UpgradableLavaBomb> lavaBomb,
            Pair<UpgradableGoldenDuck> goldenDuck, Pair<UpgradableCreatureSpawner> creatureSpawner,
            Pair<UpgradableRocket> rocket, Pair<UpgradableDrill> drill,
            Pair<UpgradableSponge> sponge,
            Pair<UpgradableTurret> turret, Pair<UpgradableLaser> laser
        )
        {
            this.backpack = UpgradeModel.a<BackpackUpgradeData, BackpackUpgradeDataWithPrice>(backpack);
            this.carSpeed = UpgradeModel.a<CarSpeedUpgradeData, CarSpeedUpgradeDataWithPrice>(carSpeed);
            this.carJumpHeight = UpgradeModel.a<CarJumpHeightUpgradeData, CarJumpHeightUpgradeDataWithPrice>(carJumpHeight);
            this.pickaxe = UpgradeModel.a<MiningSpeedData, MiningSpeedDataWithPrice>(pickaxe);
            this.axe = UpgradeModel.a<MiningSpeedData, MiningSpeedDataWithPrice>(axe);
            this.shovel = UpgradeModel.a<MiningSpeedData, MiningSpeedDataWithPrice>(shovel);
            this.waterBucket = UpgradeModel.a<MiningSpeedData, MiningSpeedDataWithPrice>(waterBucket);
            this.lavaBucket = UpgradeModel.a<MiningSpeedData, MiningSpeedDataWithPrice>(lavaBucket);
            this.tnt = UpgradeModel.a<TntUpgradeData, TntUpgradeDataWithPrice>(tnt.upgradable);
            this.nuke = UpgradeModel.a<NukeUpgradeData, NukeUpgradeDataWithPrice>(nuke.upgradable);
            this.waterBomb = UpgradeModel.a<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice>(waterBomb.upgradable);
            this.lavaBomb = UpgradeModel.a<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice>(lavaBomb.upgradable);
            this.goldenDuck = UpgradeModel.a<GoldenDuckUpgradeData, GoldenDuckUpgradeDataWithPrice>(goldenDuck.upgradable);
            this.creatureSpawner = UpgradeModel.a<CreatureSpawnerUpgradeData, CreatureSpawnerUpgradeDataWithPrice>(creatureSpawner.upgradable);
            this.rocket = UpgradeModel.a<RocketUpgradeData, RocketUpgradeDataWithPrice>(rocket.upgradable);
            this.drill = UpgradeModel.a<RocketUpgradeData, RocketUpgradeDataWithPrice>(drill.upgradable);
            this.sponge = UpgradeModel.a<SpongeUpgradeData, SpongeUpgradeDataWithPrice>(sponge.upgradable);
            this.turret = UpgradeModel.a<TurretUpgradeData, TurretUpgradeDataWithPrice>(turret.upgradable);
            this.laser = UpgradeModel.a<LaserUpgradeData, LaserUpgradeDataWithPrice>(laser.upgradable);

            // Uses the level index of the spawner model's current level to look up the roster on
            // the Pair parameter's upgradable, so through map the roster follows level changes.
            creatureSpawnRoster = this.creatureSpawner.currentLevel.map(
                a => creatureSpawner.upgradable.creatureSpawnRoster(a.levelIndex));

            // s stays null and is only passed as the UpgradeDataWithVisual argument of each upcast
            // call.
            UpgradeDataWithVisual s = null;
            // Each entry wraps a typed model with its upgradable upcast to UpgradeDataWithVisual,
            // which gives all eight entries a single element type.
            tools = ImmutableArray.Create(
                this.backpack.toGeneric(
                    Upgradable.upcast<BackpackUpgradeData, BackpackUpgradeDataWithPrice, UpgradeDataWithVisual>(this.backpack.upgradable, s)
                ),
                this.carSpeed.toGeneric(Upgradable.upcast<CarSpeedUpgradeData, CarSpeedUpgradeDataWithPrice, UpgradeDataWithVisual>(this.carSpeed.upgradable, s)),
                this.carJumpHeight.toGeneric(Upgradable.upcast<CarJumpHeightUpgradeData, CarJumpHeightUpgradeDataWithPrice, UpgradeDataWithVisual>(this.carJumpHeight.upgradable, s)),
                this.pickaxe.toGeneric(Upgradable.upcast<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(this.pickaxe.upgradable, s)),
                this.axe.toGeneric(Upgradable.upcast<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(this.axe.upgradable, s)),
                this.shovel.toGeneric(Upgradable.upcast<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(this.shovel.upgradable, s)),
                this.waterBucket.toGeneric(Upgradable.upcast<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(this.waterBucket.upgradable, s)),
                this.lavaBucket.toGeneric(Upgradable.upcast<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(this.lavaBucket.upgradable, s))
            );

            // Dictionary.Add throws if a key is already present, so every generic model added
            // below must be a distinct key; each value is the blockType from that item's Pair.
            var aa = new Dictionary<UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>, BlockType>();
            {
                // The key is built from the typed field that was created earlier from
                // tnt.upgradable, and the upcast reads that same parameter directly; every item
                // below follows the same pattern.
                aa.Add(this.tnt.toGeneric(Upgradable.upcast<TntUpgradeData, TntUpgradeDataWithPrice, UpgradeDataWithVisual>(tnt.upgradable, s)), tnt.blockType);
                aa.Add(this.nuke.toGeneric(Upgradable.upcast<NukeUpgradeData, NukeUpgradeDataWithPrice, UpgradeDataWithVisual>(nuke.upgradable, s)), nuke.blockType);
                aa.Add(this.waterBomb.toGeneric(Upgradable.upcast<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice, UpgradeDataWithVisual>(waterBomb.upgradable, s)), waterBomb.blockType);
                aa.Add(this.lavaBomb.toGeneric(Upgradable.upcast<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice, UpgradeDataWithVisual>(lavaBomb.upgradable, s)), lavaBomb.blockType);
                aa.Add(this.goldenDuck
                    .toGeneric(Upgradable.upcast<GoldenDuckUpgradeData, GoldenDuckUpgradeDataWithPrice, UpgradeDataWithVisual>(goldenDuck.upgradable, s)), goldenDuck.blockType);
                aa.Add(this.creatureSpawner.toGeneric(
                        Upgradable.upcast<CreatureSpawnerUpgradeData, CreatureSpawnerUpgradeDataWithPrice, UpgradeDataWithVisual>(
                            creatureSpawner.upgradable, s)),
                    creatureSpawner.blockType);
                aa.Add(this.rocket.toGeneric(Upgradable.upcast<RocketUpgradeData, RocketUpgradeDataWithPrice, UpgradeDataWithVisual>(rocket.upgradable, s)), rocket.blockType);
                aa.Add(this.drill.toGeneric(Upgradable.upcast<RocketUpgradeData, RocketUpgradeDataWithPrice, UpgradeDataWithVisual>(drill.upgradable, s)), drill.blockType);
                aa.Add(this.sponge.toGeneric(Upgradable.upcast<SpongeUpgradeData, SpongeUpgradeDataWithPrice, UpgradeDataWithVisual>(sponge.upgradable, s)), sponge.blockType);
                aa.Add(this.turret.toGeneric(Upgradable.upcast<TurretUpgradeData, TurretUpgradeDataWithPrice, UpgradeDataWithVisual>(turret.upgradable, s)), turret.blockType);
                aa.Add(this.laser.toGeneric(Upgradable.upcast<LaserUpgradeData, LaserUpgradeDataWithPrice, UpgradeDataWithVisual>(laser.upgradable, s)), laser.blockType);
            }
            this.purchasables = aa;
        }

        /// <summary>
        /// Lets callers write Pair.a(upgradable, blockType) so the type argument is inferred from
        /// upgradable.
        /// </summary>
        public static class Pair
        {
            public static Pair<A> a<A>(A upgradable, BlockType blockType) => new Pair<A>(upgradable, blockType);
        }
        /// <summary>
        /// Couples an upgradable with the BlockType it places; equality and hashing compare both
        /// fields by value.
        /// </summary>
        public struct Pair<A> : IEquatable<Pair<A>>
        {
            public readonly A upgradable;
            public readonly BlockType blockType;

            public Pair(A upgradable, BlockType blockType)
            {
                this.upgradable = upgradable;
                this.blockType = blockType;
            }

            public override string ToString() => $"Pair(upgradable: {upgradable}, blockType: {blockType})";

            /// <summary>
            /// Combines the two field hashes as (h*397)^x, starting from 0 and counting null fields
            /// as 0; for field hashes 5 and 3 this gives 5, then 1985^3 = 1986. unchecked lets the
            /// multiplication wrap instead of throwing on overflow, even in a checked build.
            /// </summary>
            public override int GetHashCode() {
                unchecked {
                    var hashCode = 0;
                    hashCode = (hashCode*397) ^ (upgradable != null ? upgradable.GetHashCode() : 0);
                    hashCode = (hashCode*397) ^ (blockType != null ? blockType.GetHashCode() : 0);
                    return hashCode;
                }
            }

            /// <summary>
            /// Compares upgradable first and checks blockType only if that matches, using each
            /// field's own Equals.
            /// </summary>
            public bool Equals(Pair<A> other) => upgradable.Equals(other.upgradable) && blockType.Equals(other.blockType);

            /// <summary>
            /// Returns false for null or for any object that is not a Pair&lt;A&gt;, including a
            /// Pair with a different type argument, before unboxing and comparing fields.
            /// </summary>
            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj)) return false;
                return obj is Pair<A> && Equals((Pair<A>) obj);
            }

            /// <summary>
            /// Both operators compare by field value through Equals(Pair&lt;A&gt;), not by
            /// reference.
            /// </summary>
            public static bool operator ==(Pair<A> left, Pair<A> right) => left.Equals(right);

            public static bool operator !=(Pair<A> left, Pair<A> right) => !left.Equals(right);
        }
    }
}
