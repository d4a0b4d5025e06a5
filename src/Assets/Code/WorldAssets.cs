/*
 * Declares two asset types. One holds a required play icon plus an optional audio mixer group and
 * snapshot; the other is empty.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code {
  public class WorldCommonParams : ScriptableObject {
    [SerializeField, NotNull] Sprite _playIcon;
    [SerializeField, CanBeNull] AudioMixerGroup _optionalBackgroundAudioGroup;
    [SerializeField, CanBeNull] AudioMixerSnapshot _optionalDefaultAMSnapshot;

    public Sprite playIcon => _playIcon;
    /// <summary>
    /// Null when not assigned, as the CanBeNull attribute on the field allows.
    /// </summary>
    public AudioMixerGroup optionalBackgroundAudioGroup => _optionalBackgroundAudioGroup;
    public AudioMixerSnapshot optionalDefaultAMSnapshot => _optionalDefaultAMSnapshot;
  }

  public class GraphicStyle : ScriptableObject { }
}
