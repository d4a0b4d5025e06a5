/*
 * Immutable record of an upgrade level's index, its data, and an optional price for the next
 * level.
 */
using com.tinylabproductions.TLPLib.Functional;

namespace Code.Blocks {
  public class UpgradableLevel<Data> {
    public readonly ushort levelIndex;
    public readonly Data data;
    public readonly Option<int> nextLevelPrice;

    public UpgradableLevel(ushort levelIndex, Data data, Option<int> nextLevelPrice) {
      this.levelIndex = levelIndex;
      this.data = data;
      this.nextLevelPrice = nextLevelPrice;
    }

  }
}
