/*
 * Declares a TagPrefab of GoldenDuckBehaviour with no members.
 */
using com.tinylabproductions.TLPLib.Data;

namespace Assets.Blocks.ConsumableItems {
  public class GoldenDuckBehaviourPrefab : TagPrefab<GoldenDuckBehaviour> { }
}
