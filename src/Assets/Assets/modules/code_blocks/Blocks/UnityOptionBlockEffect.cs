namespace Code.Blocks { [System.Serializable] public class UnityOptionBlockEffect : com.tinylabproductions.TLPLib.unity_serialization.UnityOption<BlockEffect> { } }
