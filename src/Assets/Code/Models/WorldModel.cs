/*
 * Tracks one world's progress by persisting the highest completed level under a key built from the
 * world prefix.
 */
using com.tinylabproductions.TLPLib.Data;
using UnityEngine;

namespace Assets.Code.Models {
  public class WorldModel {
    public readonly WorldBinding binding;
    readonly PrefVal<int> levelsCompleted;

    public WorldModel(WorldBinding binding) {
      this.binding = binding;
      levelsCompleted = PrefVal.player.integer($"{binding.prefix}|levels completed", 0);
    }

    /// <summary>
    /// Example with 10 levels and 3 completed: levels 1 to 4 are playable, level 5 is not, and
    /// neither is any id from another world.
    /// </summary>
    public bool canPlayLevel(LevelId id) =>
      id.world == binding.prefix && id.level.value >= 1 && id.level.value <= binding.numberOfLevels
      && id.level.value <= levelsCompleted.value + 1;

    public void levelCompleted(LevelId id) {
      if (id.world != binding.prefix) return;
      levelsCompleted.value = Mathf.Max(levelsCompleted.value, id.level.value);
      levelsCompleted.save();
    }
  }
}
