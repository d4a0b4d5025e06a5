/*
 * Loops a given clip on one audio source, or stops the source when the clip is missing.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.assets {
  public class CarAudioPlayer : MonoBehaviour {
    [SerializeField, NotNull] AudioSource _source;

    public void changeAudioClip(AudioClip clip, bool restartIfSame) {
      if (!clip) {
        _source.Stop();
        return;
      }
      // The same clip that is already playing is left running unless restartIfSame asks for a
      // restart.
      if (_source.clip == clip && _source.isPlaying && !restartIfSame) return;
      _source.clip = clip;
      _source.loop = true;
      _source.Play();
    }
  }
}
