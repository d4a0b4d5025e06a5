namespace Code.Blocks { [System.Serializable] public class UnityOptionParticleSystem : com.beltelor.LORVARELLib.unity_serialization.UnityOption<UnityEngine.ParticleSystem> { } }
