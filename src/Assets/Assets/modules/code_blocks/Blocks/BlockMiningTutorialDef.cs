// The game's mining tutorial settings of a level (held as UnityOptionBlockMiningTutorial; nothing reads a member yet).
namespace Code.Blocks {
  [System.Serializable]
  public class BlockMiningTutorial { }
}
