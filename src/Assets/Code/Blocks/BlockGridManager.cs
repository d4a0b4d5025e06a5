/*
 * Keeps one grid of blocks per enabled manager, and a static list of enabled managers that blocks
 * use to register and unregister. A manager enabled after its blocks scans for every active Block.
 * A block enabled after a manager adds itself through addToEnabledGrids. Disabling a manager drops
 * its grid, so the next access starts a new, empty one.
 */
using System.Collections.Generic;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;

namespace Code.Blocks {
  public class BlockGridManager : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    static readonly List<BlockGridManager> enabledGrids = new List<BlockGridManager>();

    [SerializeField] Vector2 _blockSize = Vector2.one;

    BlockGridData _grid;
    /// <summary>
    /// _blockSize is read only when the grid is created. Later changes take effect only after a
    /// disable resets _grid.
    /// </summary>
    BlockGridData grid => _grid ?? (_grid = new BlockGridData(_blockSize));

    public void OnEnable() {
      enabledGrids.Add(this);
      foreach (var block in FindObjectsOfType<Block>()) add(block);
    }

    public void OnDisable() {
      enabledGrids.Remove(this);
      _grid = null;
    }

    internal static void addToEnabledGrids(Block block) {
      foreach (var g in enabledGrids) g.add(block);
    }

    internal static void removeFromAllGrids(Block block) {
      foreach (var g in enabledGrids) g.grid.removeBlockFromGrid(block);
    }

    internal bool add(Block block) => grid.addBlockToGrid(worldToGridPos(block.transform.position), block);
    // The mover takes the cell; whatever held it (destroyed by the mover this frame) loses it.
    internal void move(Block block, Point2D to) {
      // Runs at most once, for the block the option holds, if any.
      foreach (var there in grid.getBlock(to)) if (there != block) grid.removeBlockFromGrid(there);
      grid.addBlockToGrid(to, block);
    }

    public Point2D worldToGridPos(Vector3 worldPos) => grid.worldToGridPos(worldPos);
    public Vector2 gridToWorldPos(Point2D gridPos) => grid.gridToWorldPos(gridPos);
    public Option<Block> getBlock(Point2D gridPos) => grid.getBlock(gridPos);
    public bool isPositionTaken(Point2D gridPos) => grid.getBlock(gridPos).isSome;
    public bool isPositionTakenByLiquid(Point2D gridPos) => grid.getBlock(gridPos).fold(false, b => b is LiquidBlock);
  }
}
