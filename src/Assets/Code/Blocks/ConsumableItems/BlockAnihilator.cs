/*
 * A placed block that drills or flies in a fixed grid direction and destroys the destroyable
 * blocks in its path. invokeOnPlaced reads the block count and per-step time from the drill or
 * rocket upgrade level, then starts moveBlock. moveBlock moves the inner block one cell per step.
 * The run ends in selfDestroy, which fires events, stops the coroutine and schedules removal.
 */
using System;
using System.Collections;
using Assets.modules.code_events.Events;
using Code.Blocks.MinecraftUpgradables;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Logger;
using com.tinylabproductions.TLPLib.Tween.fun_tween.serialization.eases;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks.ConsumableItems
{
  public class BlockAnihilator : Block
  {
    [SerializeField] Type _type;
    /// <summary>
    /// The block that actually travels; its current world position decides the target cell on every
    /// step.
    /// </summary>
    [NotNull] [SerializeField] Block block;
    public Type type => _type;
    
    [SerializeField] SerializedEase ease = new SerializedEase(SimpleSerializedEase.Linear);
    
    [SerializeField]
    [Range(-1, 1)] int stepDirectionX;
    
    [SerializeField]
    [Range(-1, 1)] int stepDirectionY;

    [NotNull] [SerializeField] [AdvancedInspector.CreateDerived] CodeEvent[] onTargetBlockDestroy = CodeEvent.empty;
    [NotNull] [SerializeField] [AdvancedInspector.CreateDerived] CodeEvent[] onSelfDestroy = CodeEvent.empty;

    [Range(0, 60)]
    [SerializeField] float selfDestroyDuration;
    
    [Range(0, 60)]
    [SerializeField] float delayBeforeStart;

    /// <summary>
    /// Starts as an empty disposable so selfDestroy can call Dispose even before invokeOnPlaced
    /// stores the real coroutine.
    /// </summary>
    IDisposable moveBlockCoroutine = F.emptyDisposable;

    public override void invokeOnPlaced(BlockGridManager gridManager, MinecraftUpgradeModels models)
    {
      base.invokeOnPlaced(gridManager, models);
      var drill = type == Type.Drill;
      var rocket = type == Type.Rocket;
      // Both values come from the matching model's current upgrade level. Any other type logs an
      // error and falls back to 3 blocks at 2.5 seconds per step.
      var (amountOfBlocksToDestroy, timeToWaitBeforeDestroyingBlock) = 
        (drill || rocket).opt(drill).fold(
          () =>
          {
            Log.d.error($"Unhandled {"BlockAnihilator"} of type {type}");
            return F.t((uint)3, Duration.fromSeconds(2.5f));
          },
          drill =>
          {
            var value = (drill ? models.drill : models.rocket).currentLevel.value.data;
            return F.t((uint) value.amountOfBlocksToDestroyInItsWay, value.timeToWaitBeforeEachBlock);
          });
      moveBlockCoroutine = new UnityCoroutine(this, moveBlock(gridManager, amountOfBlocksToDestroy, timeToWaitBeforeDestroyingBlock));
    }

    IEnumerator moveBlock(BlockGridManager grid, uint amountOfBlocksToDestroy, Duration timeToWaitBeforeDestroyingBlock)
    {
      if (delayBeforeStart > 0) yield return new WaitForSeconds(delayBeforeStart);
      var waitForSec = new WaitForSeconds(timeToWaitBeforeDestroyingBlock.seconds);

      {
        for (var i = 0; i < amountOfBlocksToDestroy; i++)
        {
          var startPos = grid.worldToGridPos(block.gameObject.transform.position);
          // With the block at grid cell (4, 7) and step direction (1, 0), the target is (5, 7).
          var goHere = startPos + new Point2D(stepDirectionX, stepDirectionY);

          foreach (var blockThere in grid.getBlock(goHere))
          {
            if (blockThere.blockType.destroyable)
            {
              blockThere.onBlockMinedEvent.invoke();
              Destroy(blockThere.gameObject);
              onTargetBlockDestroy.invoke();
            }
            else
            {
              // An indestructible block in the way ends the run: events fire, the coroutine is
              // disposed and removal is scheduled.
              selfDestroy();
              yield return null;
            }
          }
          
          // The tween lasts as long as the following wait, so the next step reads the position
          // after the move finishes.
          block.moveTo(goHere, grid, timeToWaitBeforeDestroyingBlock.seconds, ease.ease);
          yield return waitForSec;
        }
      }

      selfDestroy();
    }

    void selfDestroy()
    {
      onSelfDestroy.invoke();
      
      moveBlockCoroutine.Dispose();
      // The object stays alive for selfDestroyDuration seconds after the events fire.
      Destroy(gameObject, selfDestroyDuration);
    }

    public enum Type : byte
    {
      Drill,
      Rocket,
    }
  }
}
