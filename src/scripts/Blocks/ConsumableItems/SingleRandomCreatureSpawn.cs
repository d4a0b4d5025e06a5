/*
 * A block that, once placed, clones one randomly picked creature from the spawn roster at its own
 * position and then destroys itself.
 */
using Code.Blocks.MinecraftUpgradables;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Extensions;
using UnityEngine;

namespace Code.Blocks.ConsumableItems {
  public class SingleRandomCreatureSpawn : Block {
    public override void invokeOnPlaced(BlockGridManager gridManager, MinecraftUpgradeModels models) {
      base.invokeOnPlaced(gridManager, models);
      var rng = Rng.now;
      models.creatureSpawnRoster
            .value
            .random(ref rng)
            .clone(
              position: transform.position
            );
      // Removing the block after spawning leaves only the creature behind.
      Destroy(gameObject);
    }
  }
}
