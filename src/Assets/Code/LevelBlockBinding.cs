/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Code.LevelBlocks {
  public class LevelBlockBinding : MonoBehaviour { }
}
