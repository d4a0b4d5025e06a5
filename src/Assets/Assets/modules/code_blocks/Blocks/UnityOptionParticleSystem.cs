namespace Code.Blocks { [System.Serializable] public class UnityOptionParticleSystem : com.tinylabproductions.TLPLib.unity_serialization.UnityOption<UnityEngine.ParticleSystem> { } }
