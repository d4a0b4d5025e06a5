/*
 * A serializable clip with a volume, played once at the world origin; an unassigned clip plays
 * nothing.
 */
using System;
using UnityEngine;

namespace Assets.Code.Utils {
  [Serializable]
  public class Audio {
    [SerializeField] AudioClip _clip;
    [SerializeField, Range(0, 1)] float _volume = 1;

    public void play() {
      if (_clip) AudioSource.PlayClipAtPoint(_clip, Vector3.zero, _volume);
    }
  }
}
