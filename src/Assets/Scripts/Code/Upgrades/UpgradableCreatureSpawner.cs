/*
 * A Unity asset giving the creatures a spawner may spawn at an upgrade level: the initial creature
 * plus one per unlocked level.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Code.Blocks;
using com.tinylabproductions.TLPLib.Collection;
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/CreatureSpawner")]
public class UpgradableCreatureSpawner :
    UpgradableSO<CreatureSpawnerUpgradeData, CreatureSpawnerUpgradeDataWithPrice> {
    public NonEmpty<ImmutableArray<Creature>> creatureSpawnRoster(uint upgradeLevel) =>
        NonEmpty.toNonEmpty(creatures(upgradeLevel).ToImmutableArray()).__unsafeGetValue;

    /// <summary>
    /// Level 0 yields only the initial creature; level 2 with five levels yields initial,
    /// levels[0], levels[1]; levels past Count stop at the list's end.
    /// </summary>
    private IEnumerable<Creature> creatures(uint upgradeLevel) {
        yield return initialValue.creatureAddedToSpawnRoster;
        
        var i = 0;
        while (i < upgradeLevel && i < levels.Count) {
            yield return levels[i].data.creatureAddedToSpawnRoster;
            i += 1;
        }
    }
    public override string preferencesKey => "creature-spawner";
}
