// Stand-in for Unity's audio (AudioClip, AudioSource, mixer assets): values are held and play state follows the clip length; no sound.
namespace UnityEngine.Audio {
  public class AudioMixerGroup : Object { }
  public class AudioMixerSnapshot : Object { }
}

namespace UnityEngine {
  public sealed class AudioClip : Object {
    public float length { get; private set; }

    /// <summary>
    /// Only the name and a length of samples over frequency are kept; channels and stream are
    /// ignored and the clip holds no sample data, unlike Unity's clip.
    /// </summary>
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
      new AudioClip { name = name, length = (float) lengthSamples / frequency };
  }

  public class AudioSource : Behaviour {
    bool playing;
    float startTime, _volume = 1;

    public AudioClip clip;
    public bool loop;
    public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }

    public bool isPlaying => playing && clip && (loop || Time.time - startTime < clip.length);

    public void Play() { playing = true; startTime = Time.time; }
    public void Stop() => playing = false;

    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
      var go = new GameObject("One shot audio");
      go.transform.position = position;
      var source = go.AddComponent<AudioSource>();
      source.clip = clip;
      source.volume = volume;
      source.Play();
      Destroy(go, clip.length);
    }
  }
}
