/*
 * A serializable clip with a volume, played once at the world origin at that volume.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.module_sounds {
  [Serializable]
  public class SoundInfo {
    [SerializeField, NotNull] AudioClip _clip;
    [SerializeField, Range(0, 1)] float _volume = 1;

    public void play() => AudioSource.PlayClipAtPoint(_clip, Vector3.zero, _volume);
  }
}
