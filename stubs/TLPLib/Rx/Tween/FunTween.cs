// Replacement for TLPLib's fun_tween: tweens, timelines and managers that move their targets over the loop's time, written from their callers.
using System;
using System.Collections.Generic;
using System.Linq;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace com.tinylabproductions.TLPLib.Tween.fun_tween {
  public delegate float Ease(float t);

  public static class Eases {
    public static readonly Ease linear = t => t;
    public static readonly Ease quadOut = t => -t * (t - 2);
    public static readonly Ease circularIn = t => 1 - Mathf.Sqrt(1 - t * t);
    public static readonly Ease sineIn = t => 1 - Mathf.Cos(t * Mathf.PI / 2);
    public static readonly Ease sineInOut = t => -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
  }

  public interface TweenTimelineElement {
    float duration { get; }
    // Times are relative to the element's start; the element applies its state at timePassed.
    void setRelativeTimePassed(float previousTimePassed, float timePassed, bool playingForwards, bool applyEffectsForRelativeTweens);
  }

  public sealed class Tween<A> {
    public readonly A from, to;
    public readonly bool relative;
    public readonly Ease ease;
    public readonly float duration;
    readonly Func<A, A, float, A> lerp;

    public Tween(A from, A to, bool relative, Ease ease, float duration, Func<A, A, float, A> lerp) {
      this.from = from; this.to = to; this.relative = relative; this.ease = ease; this.duration = duration; this.lerp = lerp;
    }

    public A eval(float timePassed) =>
      lerp(from, to, ease(duration > 0 ? Mathf.Clamp01(timePassed / duration) : (timePassed >= 0 ? 1 : 0)));
  }

  public sealed class TweenLerp<A> {
    readonly Func<A, A, float, A> lerp;
    public TweenLerp(Func<A, A, float, A> lerp) { this.lerp = lerp; }
    public Tween<A> tween(A from, A to, bool relative, Ease ease, float duration) =>
      new Tween<A>(from, to, relative, ease, duration, lerp);
  }

  public static class TweenOps {
    public static readonly TweenLerp<int> intCeiled =
      new TweenLerp<int>((a, b, t) => Mathf.CeilToInt(Mathf.LerpUnclamped(a, b, t)));
    internal static readonly TweenLerp<float> float_ = new TweenLerp<float>(Mathf.LerpUnclamped);
    internal static readonly TweenLerp<Vector3> vector3 = new TweenLerp<Vector3>(Vector3.Lerp);
  }

  public delegate void TweenMutator<in A, in T>(A value, T target, bool relative);

  public sealed class Tweener<A, T> : TweenTimelineElement {
    readonly Tween<A> tween;
    readonly T target;
    readonly TweenMutator<A, T> mutator;

    public Tweener(Tween<A> tween, T target, TweenMutator<A, T> mutator) {
      this.tween = tween; this.target = target; this.mutator = mutator;
    }

    public float duration => tween.duration;

    public void setRelativeTimePassed(float previousTimePassed, float timePassed, bool playingForwards, bool applyEffectsForRelativeTweens) {
      var d = tween.duration;
      if ((previousTimePassed < 0 && timePassed < 0) || (previousTimePassed > d && timePassed > d)) return;
      if (tween.relative && !applyEffectsForRelativeTweens) return;
      mutator(tween.eval(Mathf.Clamp(timePassed, 0, d)), target, tween.relative);
    }
  }

  public static class Tweener {
    public static TweenTimelineElement a<A, T>(Tween<A> tween, T target, TweenMutator<A, T> mutator) =>
      new Tweener<A, T>(tween, target, mutator);

    public static TweenTimelineElement tweenPosition(this Transform t, Vector3 start, Vector3 end, Ease ease, float duration) =>
      a(TweenOps.vector3.tween(start, end, false, ease, duration), t, (v, tr, _) => tr.position = v);

    public static TweenTimelineElement tweenPosition(this Transform t, Vector3 end, Ease ease, float duration) =>
      tweenPosition(t, t.position, end, ease, duration);

    public static TweenTimelineElement tweenScale(this Transform t, Vector3 start, Vector3 end, Ease ease, float duration) =>
      a(TweenOps.vector3.tween(start, end, false, ease, duration), t, (v, tr, _) => tr.localScale = v);

    public static TweenTimelineElement tweenLocalRotation(
      this Transform t, Vector3 startEuler, Vector3 endEuler, Ease ease, float duration
    ) => a(TweenOps.vector3.tween(startEuler, endEuler, false, ease, duration), t, (v, tr, _) => tr.localRotation = Quaternion.Euler(v));

    public static TweenTimelineElement tweenColorAlpha(this Graphic g, float start, float end, Ease ease, float duration) =>
      a(TweenOps.float_.tween(start, end, false, ease, duration), g, (v, gr, _) => {
        var c = gr.color;
        c.a = v;
        gr.color = c;
      });
  }

  public sealed class TweenCallback : TweenTimelineElement {
    readonly Act<Unit> callback;
    public TweenCallback(Act<Unit> callback) { this.callback = callback; }

    public float duration => 0;

    public void setRelativeTimePassed(float previousTimePassed, float timePassed, bool playingForwards, bool applyEffectsForRelativeTweens) {
      var restart = previousTimePassed == 0 && timePassed == 0;
      var crossed = playingForwards
        ? previousTimePassed < 0 && timePassed >= 0
        : previousTimePassed > 0 && timePassed <= 0;
      if (restart || crossed) callback(F.unit);
    }
  }

  public sealed class TweenTimeline : TweenTimelineElement {
    readonly Tpl<float, TweenTimelineElement>[] effects;
    public float duration { get; }

    TweenTimeline(Tpl<float, TweenTimelineElement>[] effects) {
      this.effects = effects;
      duration = effects.Length == 0 ? 0 : effects.Max(e => e._1 + e._2.duration);
    }

    public void setRelativeTimePassed(float previousTimePassed, float timePassed, bool playingForwards, bool applyEffectsForRelativeTweens) {
      var ordered = playingForwards ? effects : effects.Reverse();
      foreach (var e in ordered)
        e._2.setRelativeTimePassed(previousTimePassed - e._1, timePassed - e._1, playingForwards, applyEffectsForRelativeTweens);
    }

    public static Builder builder() => Builder.create();

    public static Builder parallel(params TweenTimelineElement[] elements) => parallelEnumerable(elements);

    public static Builder parallelEnumerable(IEnumerable<TweenTimelineElement> elements) {
      var b = Builder.create();
      foreach (var e in elements) b.insert(0, e);
      return b;
    }

    public sealed class Builder {
      readonly List<Tpl<float, TweenTimelineElement>> effects = new List<Tpl<float, TweenTimelineElement>>();
      Builder() { }
      public static Builder create() => new Builder();

      public Builder insert(float at, TweenTimelineElement element) {
        effects.Add(F.t(at, element));
        return this;
      }

      public TweenTimeline build() => new TweenTimeline(effects.OrderBy(e => e._1).ToArray());
    }
  }

  /// <summary>
  /// Only OnUpdate exists here, while TLPLib's TweenTime also offers other update modes.
  /// </summary>
  public enum TweenTime : byte { OnUpdate }

  public sealed class TweenManager {
    public struct Loop {
      public enum Mode : byte { Normal, YoYo }
      public readonly uint times;
      public readonly Mode mode;
      public Loop(uint times, Mode mode) { this.times = times; this.mode = mode; }
      public bool isForever => times == 0;
      public static Loop single => new Loop(1, Mode.Normal);
      public static Loop forever(Mode mode) => new Loop(0, mode);
      public static Loop foreverYoYo => forever(Mode.YoYo);
    }

    sealed class Driver : MonoBehaviour {
      void Update() {
        foreach (var m in running.ToArray()) {
          try { m.update(Time.deltaTime); }
          catch (Exception e) {
            m.stop();
            Debug.LogException(e);
          }
        }
      }
    }

    static readonly List<TweenManager> running = new List<TweenManager>();
    static GameObject driver;

    readonly TweenTimelineElement timeline;
    readonly Loop looping;
    readonly Subject<Unit> _onEnd = new Subject<Unit>();
    public Reactive.IObservable<Unit> onEnd => _onEnd;

    float timePassed;
    bool forwards;
    uint loopsDone;

    public TweenManager(TweenTimelineElement timeline, Loop looping) {
      this.timeline = timeline; this.looping = looping;
    }

    public TweenManager play(bool forwards = true) {
      this.forwards = forwards;
      loopsDone = 0;
      timePassed = forwards ? 0 : timeline.duration;
      timeline.setRelativeTimePassed(timePassed, timePassed, forwards, true);
      if (!driver) {
        running.Clear();
        driver = new GameObject("TLPLib TweenManager driver");
        driver.AddComponent<Driver>();
      }
      if (!running.Contains(this)) running.Add(this);
      return this;
    }

    public void stop() => running.Remove(this);

    void update(float dt) {
      var duration = timeline.duration;
      var prev = timePassed;
      timePassed = Mathf.Clamp(timePassed + (forwards ? dt : -dt), 0, duration);
      timeline.setRelativeTimePassed(prev, timePassed, forwards, true);
      if (forwards ? timePassed < duration : timePassed > 0) return;
      loopsDone++;
      if (!looping.isForever && loopsDone >= looping.times) {
        stop();
        _onEnd.push(F.unit);
      }
      else if (looping.mode == Loop.Mode.YoYo) forwards = !forwards;
      else {
        timePassed = forwards ? 0 : duration;
        timeline.setRelativeTimePassed(timePassed, timePassed, forwards, true);
      }
    }
  }

  public static class TweenManagerExts {
    /// <summary>
    /// The time argument is ignored in both overloads, and every manager advances by Time.deltaTime
    /// in Update. TLPLib uses this argument to choose the update loop that drives the manager.
    /// </summary>
    public static TweenManager managed(this TweenTimelineElement timeline, TweenTime time = TweenTime.OnUpdate) =>
      new TweenManager(timeline, TweenManager.Loop.single);

    public static TweenManager managed(
      this TweenTimelineElement timeline, TweenManager.Loop looping, TweenTime time = TweenTime.OnUpdate
    ) => new TweenManager(timeline, looping);
  }
}

namespace com.tinylabproductions.TLPLib.Tween.fun_tween.serialization.eases {
  public enum SimpleSerializedEase : byte { Linear, QuadOut, CircularIn, SineIn, SineInOut }

  [Serializable]
  public class SerializedEase {
    [SerializeField] SimpleSerializedEase _simple;
    public SerializedEase(SimpleSerializedEase simple) { _simple = simple; }

    public Ease ease {
      get {
        switch (_simple) {
          case SimpleSerializedEase.QuadOut: return Eases.quadOut;
          case SimpleSerializedEase.CircularIn: return Eases.circularIn;
          case SimpleSerializedEase.SineIn: return Eases.sineIn;
          case SimpleSerializedEase.SineInOut: return Eases.sineInOut;
          default: return Eases.linear;
        }
      }
    }
  }
}

namespace com.tinylabproductions.TLPLib.Tween.fun_tween.serialization.manager {
  // Its timeline is empty: nothing in the project fills one.
  public class FunTweenManager : MonoBehaviour {
    TweenManager _manager;
    public TweenManager manager => _manager ??= TweenTimeline.builder().build().managed();
  }
}
