/*
 * Declares an empty ScriptableObject asset type and a serializable optional reference to it.
 */
using System;
using com.tinylabproductions.TLPLib.unity_serialization;
using UnityEngine;

namespace Assets.Code.Cars.assets {
  public class SickCarAudioData : ScriptableObject {}

  [Serializable]
  public class CarAudioSickDataSOOption : UnityOption<SickCarAudioData> {}
}
