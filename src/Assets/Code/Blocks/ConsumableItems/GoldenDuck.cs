/*
 * When placed on the grid, this block spawns a behaviour object set up from the current golden
 * duck upgrade level, then removes itself.
 */
namespace Code.Blocks.ConsumableItems
{
    using JetBrains.Annotations;
    using MinecraftUpgradables;
    using com.tinylabproductions.TLPLib.Extensions;
    using UnityEngine;

    public class GoldenDuck : Block
    {
        [SerializeField, NotNull] private Assets.Blocks.ConsumableItems.GoldenDuckBehaviourPrefab goldenDuck;

        public override void invokeOnPlaced(BlockGridManager gridManager, MinecraftUpgradeModels models)
        {
            base.invokeOnPlaced(gridManager, models);
            var tnt = goldenDuck.prefab.clone(position: transform.position);
            var upgrade = models.goldenDuck.currentLevel.value.data;
            tnt.init(upgrade.eggsToSpawn, upgrade.spawnRate);
            // The block's own game object is removed only after its replacement has been cloned
            // and initialised.
            Destroy(gameObject);
        }

    }
}
