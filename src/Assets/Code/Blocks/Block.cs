/*
 * A block in the grid keeps its type, a parent for its sprites and its mined events. When enabled
 * it adds itself to every enabled BlockGridManager at the cell under its position, and when
 * disabled it is removed from all of them. moveTo changes the grid data at once and tweens the
 * transform to the new cell.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using Code.Blocks.MinecraftUpgradables;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Tween.fun_tween;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public class Block : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    [SerializeField, NotNull] BlockType _blockType;
    [SerializeField, NotNull] Transform _spritesParent;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] _onBlockMinedEvent = CodeEvent.empty;

    public BlockType blockType => _blockType;
    public Transform spritesParent => _spritesParent;
    public CodeEvent[] onBlockMinedEvent => _onBlockMinedEvent;

    public void OnEnable() => BlockGridManager.addToEnabledGrids(this);
    public virtual void OnDisable() => BlockGridManager.removeFromAllGrids(this);

    /// <summary>
    /// The base version only adds the block to the grid at its current position; the models are not
    /// used here.
    /// </summary>
    public virtual void invokeOnPlaced(BlockGridManager gridManager, MinecraftUpgradeModels models) =>
      gridManager.add(this);

    /// <summary>
    /// The grid is updated before the tween starts, so lookups see the block in its new cell while
    /// it is still moving on screen.
    /// </summary>
    public void moveTo(Point2D gridPos, BlockGridManager grid, float duration, Ease ease) {
      grid.move(this, gridPos);
      TweenTimeline.builder()
        .insert(0f, Tweener.tweenPosition(transform, transform.position, grid.gridToWorldPos(gridPos), ease, duration))
        .build().managed().play();
    }
  }

  public class LiquidBlock : Block { }
}
