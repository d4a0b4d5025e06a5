/*
 * Keeps the set of mining tools the player owns in player prefs, storing each tool as one byte.
 */
using System.Collections.Immutable;
using com.tinylabproductions.TLPLib.Data;
using JetBrains.Annotations;

namespace Code.Blocks {
  public static class MiningTools {
    /// <summary>
    /// Saved data holds each tool's ordinal, so reordering members changes what stored values mean.
    /// </summary>
    public enum MiningTool : byte {
      Pickaxe, 
      Axe, 
      Shovel, 
      WaterBucket, 
      LavaBucket,
    }
    
    static readonly ISerializedRW<MiningTool> serializedRw = 
      SerializedRW.byte_.mapTry(u => (MiningTool) u, an => (byte) an);
    
    static readonly PrefVal<ImmutableHashSet<MiningTool>> _list = 
      PrefVal.player.hashSet("Mining item list", serializedRw);

    public static bool has(MiningTool type) => _list.value.Contains(type);
    public static void addItem(MiningTool item) => _list.value = _list.value.Add(item);
  }
}
