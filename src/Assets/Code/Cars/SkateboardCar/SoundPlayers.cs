/*
 * Wraps one AudioSource per component. SoundEffectPlayer plays it once per call.
 * ContinuousSoundPlayer loops it at a set volume, can follow a target object every LateUpdate, and
 * fades out through a coroutine that stops playback at the end. Every play, stop or fade first
 * cancels a running fade, so at most one fade runs and a new play restores full volume.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.module_sounds {
  public class SoundEffectPlayer : MonoBehaviour {
    [SerializeField, NotNull] AudioSource _source;

    public void play() => _source.Play();
  }

  public class ContinuousSoundPlayer : MonoBehaviour {
    [SerializeField, NotNull] AudioSource _source;
    [SerializeField] float _volume = 1;
    [SerializeField] float _fadeOutDuration = 0.5f;

    GameObject target;
    Coroutine fading;

    public void play() {
      stopFading();
      _source.volume = _volume;
      _source.loop = true;
      if (!_source.isPlaying) _source.Play();
    }

    public void playWithTarget(GameObject target) {
      this.target = target;
      play();
    }

    public void stop() {
      stopFading();
      _source.Stop();
    }

    public void fadeOut() {
      stopFading();
      if (_source.isPlaying) fading = StartCoroutine(fadeOutRoutine());
    }

    void LateUpdate() {
      if (target) transform.position = target.transform.position;
    }

    IEnumerator fadeOutRoutine() {
      var startVolume = _source.volume;
      // The volume falls linearly toward zero; e.g. starting at 1 with a 0.5 s duration, it is
      // about 0.5 at 0.25 s.
      for (var t = 0f; t < _fadeOutDuration; t += Time.deltaTime) {
        _source.volume = startVolume * (1 - t / _fadeOutDuration);
        yield return null;
      }
      fading = null;
      stop();
    }

    void stopFading() {
      if (fading != null) StopCoroutine(fading);
      fading = null;
    }
  }
}
