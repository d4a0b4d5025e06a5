// The game's optional BlockEffect field (a block type's inventory-is-full effect).
namespace Code.Blocks { [System.Serializable] public class UnityOptionBlockEffect : com.tinylabproductions.TLPLib.unity_serialization.UnityOption<BlockEffect> { } }
