/*
 * Editor aid for a block grid: an inspector button maps each active Block to a cell by its
 * position and logs cells filled twice, while gizmos draw the grid lines from the same cell size.
 */
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Logger;
using AdvancedInspector;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
	public class BlockGridHelper : MonoBehaviour, IMB_OnDrawGizmos {
		[SerializeField] float blockWidth;
		[SerializeField] float blockHeight;
		[SerializeField] int columnCount;
		[SerializeField] int rowCount;
		[SerializeField] bool centerGrid = true;

		[UsedImplicitly, Inspect]
		public void validateGrid() {
			var grid = new BlockGridData(new Vector2(blockWidth, blockHeight));
			var blocks = FindObjectsOfType<Block>();

			foreach (var block in blocks) {
				var worldPos = block.transform.position;
				var gridPos = grid.worldToGridPos(worldPos);

				// False means the cell already holds a block, so this one is logged.
				if (!grid.addBlockToGrid(gridPos, block)) {
					Log.d.error($"A block is already slotted in [slot:{gridPos} position:{worldPos}]", block);
				}
			}
		}

		public void OnDrawGizmos() {
			var gridWidth = columnCount * blockWidth;
			var gridHeight = rowCount * blockHeight;
			var blockHalfWidth = new Vector2(blockWidth / 2, blockHeight / 2);

			// Integer division: with 5 columns of width 1 this gives 2, and adding half a block
			// makes the offset 2.5, so the lines span x from -2.5 to 2.5.
			var maxCenteredGridDistance = new Vector2(Mathf.RoundToInt(columnCount / 2) * blockWidth, Mathf.RoundToInt(rowCount / 2) * blockHeight);
			var centeredGridOffset = centerGrid ? maxCenteredGridDistance + blockHalfWidth : blockHalfWidth;

			// Using <= draws columnCount + 1 lines, one per cell edge, including both outer
			// borders.
			for (int i = 0; i <= columnCount; i++) {
				float xOffset = i * blockWidth;

				Gizmos.DrawLine(new Vector2(xOffset, 0) - centeredGridOffset, new Vector2(xOffset, gridHeight) - centeredGridOffset);
			}

			for (int i = 0; i <= rowCount; i++) {
				float yOffset = i * blockHeight;

				Gizmos.DrawLine(new Vector2(0, yOffset) - centeredGridOffset, new Vector2(gridWidth, yOffset) - centeredGridOffset);
			}
		}
	}
}
