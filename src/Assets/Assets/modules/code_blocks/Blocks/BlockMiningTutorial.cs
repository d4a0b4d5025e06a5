using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
[System.Serializable] public class UnityOptionBlockMiningTutorial : com.beltelor.LORVARELLib.unity_serialization.UnityOption<BlockMiningTutorial>
{
}
}
