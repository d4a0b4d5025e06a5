/*
 * Maps blocks to integer grid cells in both directions and converts world positions using the
 * block size. The two dictionaries stay in step: adding a block first moves it out of its old
 * cell.
 */
using System.Collections.Generic;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;

namespace Code.Blocks {
  public class BlockGridData {
    readonly Vector2 blockSize;
    readonly Dictionary<Point2D, Block> blocks = new Dictionary<Point2D, Block>();
    readonly Dictionary<Block, Point2D> cells = new Dictionary<Block, Point2D>();

    public BlockGridData(Vector2 blockSize) { this.blockSize = blockSize; }

    /// <summary>
    /// Rounds to the nearest cell: with block width 2, x = 3.2 gives 1.6, which becomes cell 2.
    /// </summary>
    public Point2D worldToGridPos(Vector3 worldPos) => new Point2D(
      Mathf.RoundToInt(worldPos.x / blockSize.x), Mathf.RoundToInt(worldPos.y / blockSize.y)
    );

    public Vector2 gridToWorldPos(Point2D gridPos) =>
      new Vector2(gridPos.x * blockSize.x, gridPos.y * blockSize.y);

    // False when another living block holds the cell.
    public bool addBlockToGrid(Point2D gridPos, Block block) {
      // An occupant that tests false counts as empty and is replaced. Adding the same block to its
      // own cell again returns true.
      if (blocks.TryGetValue(gridPos, out var there) && there) return there == block;
      removeBlockFromGrid(block);
      blocks[gridPos] = block;
      cells[block] = gridPos;
      return true;
    }

    public void removeBlockFromGrid(Block block) {
      if (!cells.TryGetValue(block, out var cell)) return;
      cells.Remove(block);
      // Clears the cell only if it still points at this block, so a replacement occupant is kept.
      if (blocks.TryGetValue(cell, out var there) && ReferenceEquals(there, block)) blocks.Remove(cell);
    }

    public Option<Block> getBlock(Point2D gridPos) =>
      blocks.TryGetValue(gridPos, out var block) && block ? F.some(block) : Option<Block>.None;
  }
}
