/*
 * A placed bomb that, after an optional delay, scatters liquid blocks into empty grid cells around
 * itself. invokeOnPlaced reads the spawn count and radius from the water or lava bomb upgrade
 * level, then starts startSpawning. startSpawning picks random free cells through
 * getEmptyPositions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.modules.code_events.Events;
using Code.Blocks.MinecraftUpgradables;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Logger;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks.ConsumableItems
{
  public class LiquidBlockExplode : Block
  {
    [SerializeField] ExplosionType _type;
    [NotNull] [SerializeField] LiquidBlock liquidBlock;
    public ExplosionType type => _type;
    
    
    [Range(0, 10)]
    [SerializeField] float delayBeforeStart;

    [NotNull] [SerializeField] [AdvancedInspector.CreateDerived] CodeEvent[] onStart = CodeEvent.empty;

    public override void invokeOnPlaced(BlockGridManager gridManager, MinecraftUpgradeModels models)
    {
      base.invokeOnPlaced(gridManager, models);
      bool water = type == ExplosionType.Water;
      bool lava = type == ExplosionType.Lava;
      // Any unhandled type logs an error and falls back to 5 blocks within radius 6.
      var (quantity, radius) =
        (water || lava).opt(water).fold(() =>
        {
          Log.d.error($"Unhandled {"LiquidBlockExplode"} of type {type}");
          return F.t((uint) 5, (uint) 6);
        }, water =>
        {
          var value = (water ? models.waterBomb : models.lavaBomb).currentLevel.value.data;
          return F.t((uint) value.amountSpawnedFromExplosion, value.explosionRadius);
        });
      
      StartCoroutine(startSpawning(gridManager, (int) quantity, radius));
    }

    IEnumerator startSpawning(BlockGridManager grid, int quantity, uint radius)
    {
      if (delayBeforeStart > 0) yield return new WaitForSeconds(delayBeforeStart);

      // All spawned blocks are parented under this new object, which is not attached to the bomb.
      var waterParent = new GameObject("Water Explosion Parts");
      var rng = Rng.now;
      // Only cells around the bomb's grid position that the grid reports as free are candidates.
      // takeRandomly draws quantity of them with a generator created from Rng.now.
      foreach (Vector2 randomPos in getEmptyPositions(grid.worldToGridPos(transform.position), grid, radius).takeRandomly(quantity, ref rng))
        Instantiate(liquidBlock, randomPos, Quaternion.identity, waterParent.transform);
      
      // Fires only after the liquid blocks have been instantiated.
      onStart.invoke();
    }
    
    IEnumerable<Vector2> getEmptyPositions(Point2D startPos, BlockGridManager grid, uint radius) =>
      startPos.around(radius).Where(p => !grid.isPositionTaken(p)).Select(grid.gridToWorldPos);

    public enum ExplosionType : byte
    {
      Lava,
      Water,
    }
  }
}
