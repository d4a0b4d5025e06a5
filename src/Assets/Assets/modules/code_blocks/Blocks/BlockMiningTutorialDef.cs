/*
 * Declares an empty serializable class that has no members.
 */
namespace Code.Blocks {
  [System.Serializable]
  public class BlockMiningTutorial { }
}
