/*
 * Placing the sponge fires its placement events and sucks every liquid block within the upgraded
 * suction radius into its cell. Each block's sprites move to one shared temporary object and are
 * tweened toward the sponge while shrinking to zero, and the block itself is destroyed. The tweens
 * play in parallel, and the temporary object is removed when the timeline ends.
 */
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using Code.Blocks.MinecraftUpgradables;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Logger;
using com.tinylabproductions.TLPLib.Reactive;
using com.tinylabproductions.TLPLib.Tween.fun_tween;
using UnityEngine;

namespace Code.Blocks.ConsumableItems {
  public class MinecraftSponge : Block {
    [CreateDerived] [SerializeField] CodeEvent[] onPlace = CodeEvent.empty;

    [Help(HelpType.Info, "Don't set 'from' value higher than 'to'")]
    [SerializeField] FRange suctionDuration;

    TweenManager tweenManager;

    public override void invokeOnPlaced(
      BlockGridManager gridManager, MinecraftUpgradeModels models
    ) {
      base.invokeOnPlaced(gridManager, models);
      onPlace.invoke();
      var spriteParent = new GameObject("Sprite parents of liquid blocks");
      var anims        = animations(
        spriteParent,
        gridManager.worldToGridPos(transform.position),
        gridManager,
        models.sponge.currentLevel.value.data.blockSuctionRadius
      );
      var timeline = TweenTimeline.parallelEnumerable(anims).build();
      
      // Destroying the temporary parent at the end also removes the shrunken sprites of all
      // sucked-up blocks.
      timeline.managed().play().onEnd.subscribe(
        gameObject, _ => Destroy(spriteParent)
      );
    }

    IEnumerable<TweenTimelineElement> animations(
      GameObject spriteParent, Point2D startPos, BlockGridManager grid,
      uint radius
    ) {
      foreach (var block in getBlocks(startPos, grid, radius)) {
        // Moving the sprites out of the block keeps them alive and animating after the block's
        // GameObject is destroyed below.
        block.spritesParent.SetParent(spriteParent.transform);
        // The move and shrink tweens share one random duration per block, so both finish together.
        var time          = suctionDuration.random;
        var currentLPos   = block.transform.position;
        yield return Tweener.tweenPosition(
          block.spritesParent.transform, currentLPos, grid.gridToWorldPos(startPos),
          Eases.sineIn, time
        );
        yield return Tweener.tweenScale(
          block.spritesParent.transform, block.spritesParent.localScale, Vector3.zero,
          Eases.sineIn, time
        );
        Destroy(block.gameObject);
      }
    }

    /// <summary>
    /// Keeps the positions within the radius that hold liquid and maps each of them to its block
    /// with getBlock.
    /// </summary>
    IEnumerable<Block> getBlocks(
      Point2D startPos, BlockGridManager grid, uint radius
    ) =>
      startPos.around(radius)
        .Where(grid.isPositionTakenByLiquid)
        .collect(grid.getBlock);
  }
}
