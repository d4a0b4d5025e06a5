// The game's golden duck prefab asset (the duck that lays eggs, spawned by the GoldenDuck block).
using com.tinylabproductions.TLPLib.Data;

namespace Assets.Blocks.ConsumableItems {
  public class GoldenDuckBehaviourPrefab : TagPrefab<GoldenDuckBehaviour> { }
}
