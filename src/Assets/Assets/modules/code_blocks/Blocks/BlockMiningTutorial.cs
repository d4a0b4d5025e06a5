/*
 * Wraps BlockMiningTutorial in a serializable optional value, so Unity can store it or leave it
 * unset.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
[System.Serializable] public class UnityOptionBlockMiningTutorial : com.tinylabproductions.TLPLib.unity_serialization.UnityOption<BlockMiningTutorial>
{
}
}
