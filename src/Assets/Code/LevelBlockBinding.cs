// The game's level block: the scene object a world's level is built from (WorldBinding.LevelFromBlocks refers to it).
using UnityEngine;

namespace Code.LevelBlocks {
  public class LevelBlockBinding : MonoBehaviour { }
}
