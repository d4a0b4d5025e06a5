// Stand-in for Unity's ParticleSystem: play state, modules and particles are held; nothing is simulated.
using System;

namespace UnityEngine {
  public enum ParticleSystemCurveMode { Constant }

  public sealed class ParticleSystem : Component {
    internal sealed class State {
      public bool emissionEnabled = true;
      public MinMaxCurve rateOverTime = new MinMaxCurve(10), rateOverDistance = new MinMaxCurve(0);
      public int maxParticles = 1000;
    }

    readonly State state = new State();
    Particle[] particles = Array.Empty<Particle>();

    public bool isPlaying { get; private set; }
    public EmissionModule emission => new EmissionModule(state);
    public MainModule main => new MainModule(state);

    public void Play() => isPlaying = true;

    public int GetParticles(Particle[] buffer) {
      var n = Math.Min(buffer.Length, particles.Length);
      Array.Copy(particles, buffer, n);
      return n;
    }
    public void SetParticles(Particle[] buffer, int size) {
      particles = new Particle[Math.Min(size, Math.Min(buffer.Length, state.maxParticles))];
      Array.Copy(buffer, particles, particles.Length);
    }

    public struct Particle {
      public Vector3 velocity;
    }

    public struct MinMaxCurve {
      public ParticleSystemCurveMode mode;
      public float constant;
      public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; }
      public float Evaluate(float time) => constant;
    }

    public struct EmissionModule {
      readonly State s;
      internal EmissionModule(State s) { this.s = s; }
      public bool enabled { get => s.emissionEnabled; set => s.emissionEnabled = value; }
      public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
      /// <summary>
      /// Read-only in this stub, unlike Unity, where the rate over distance can also be set.
      /// </summary>
      public MinMaxCurve rateOverDistance => s.rateOverDistance;
    }

    public struct MainModule {
      readonly State s;
      internal MainModule(State s) { this.s = s; }
      /// <summary>
      /// Read-only here, unlike Unity, where maxParticles can be set; SetParticles still caps the
      /// stored count at this value.
      /// </summary>
      public int maxParticles => s.maxParticles;
    }
  }
}
