// Replacement for DOTween's DG.Tweening core (Tween, Tweener, Sequence, DOTween, Ease), written from its callers:
// tweens advance over the Unity stand-in's Time in a hidden runner MonoBehaviour, callbacks fire, sequences run in order.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
  public delegate void TweenCallback();

  /// <summary>
  /// Only three eases exist here, and evaluate treats anything other than Linear and OutQuad as
  /// OutBounce; DOTween's Ease enum has many more.
  /// </summary>
  public enum Ease { Linear, OutQuad, OutBounce }

  public abstract class Tween {
    internal float delay, position;
    internal int loops = 1;
    internal Ease ease = Ease.OutQuad;
    internal TweenCallback onComplete;
    internal bool isPlaying, started, completed, killed;
    internal Sequence parent;

    internal abstract float duration { get; }
    internal abstract void startup();
    internal abstract void apply(float time);
    internal virtual bool targetDestroyed => false;
    internal float fullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

    internal Tween() { play(); }

    internal void play() {
      if (completed || killed || parent != null) return;
      isPlaying = true;
      DOTweenRunner.add(this);
    }

    internal void pause() { isPlaying = false; DOTweenRunner.remove(this); }

    internal void kill() { killed = true; pause(); }

    public void Rewind() {
      pause();
      if (started) apply(0);
      position = 0;
      completed = false;
    }

    internal void restart(bool fromHere) {
      if (fromHere) { pause(); position = 0; completed = false; started = false; }
      else Rewind();
      play();
    }

    internal void update(float dt) {
      if (targetDestroyed) kill();
      else goTo(position + dt);
    }

    internal void goTo(float pos) {
      position = Math.Min(pos, fullDuration);
      if (position < delay) return;
      if (!started) { started = true; startup(); }
      var t = position - delay;
      var finished = position >= fullDuration;
      apply(finished || duration <= 0 ? duration : t % duration);
      if (finished && !completed) {
        completed = true;
        if (parent == null) pause();
        onComplete?.Invoke();
      }
    }

    internal static float evaluate(Ease ease, float p) {
      switch (ease) {
        case Ease.Linear: return p;
        case Ease.OutQuad: return 1 - (1 - p) * (1 - p);
        default:
          const float n = 7.5625f, d = 2.75f;
          if (p < 1 / d) return n * p * p;
          if (p < 2 / d) { p -= 1.5f / d; return n * p * p + 0.75f; }
          if (p < 2.5f / d) { p -= 2.25f / d; return n * p * p + 0.9375f; }
          p -= 2.625f / d;
          return n * p * p + 0.984375f;
      }
    }
  }

  public class Tweener : Tween {
    readonly float _duration;
    readonly UnityEngine.Object target;
    readonly Func<Action<float>> capture;
    internal Action from;
    Action<float> setProgress;

    internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> capture) {
      this.target = target;
      _duration = duration;
      this.capture = capture;
    }

    internal static Tweener to<T>(
      UnityEngine.Object target, Func<T> get, Action<T> set, T endValue, float duration, Func<T, T, float, T> lerp,
      bool relative = false, Func<T, T, T> add = null
    ) {
      var fromValue = default(T);
      var toValue = endValue;
      var isFrom = false;
      var tw = new Tweener(target, duration, () => {
        if (!isFrom) fromValue = get();
        if (relative) toValue = add(fromValue, endValue);
        return p => set(lerp(fromValue, toValue, p));
      });
      tw.from = () => { isFrom = true; toValue = get(); fromValue = endValue; set(endValue); };
      return tw;
    }

    internal override float duration => _duration;
    internal override bool targetDestroyed => target is not null && target == null;
    internal override void startup() => setProgress = capture();
    internal override void apply(float time) =>
      setProgress(evaluate(ease, _duration <= 0 ? 1 : Mathf.Clamp01(time / _duration)));
  }

  public sealed class Sequence : Tween {
    readonly List<(Tween tween, float at)> children = new List<(Tween, float)>();
    float _duration;

    internal override float duration => _duration;
    internal override bool targetDestroyed => children.Exists(c => c.tween.targetDestroyed);
    internal override void startup() { }

    internal override void apply(float time) {
      if (time <= 0) {
        for (var i = children.Count - 1; i >= 0; i--) if (children[i].tween.started) children[i].tween.Rewind();
        return;
      }
      foreach (var (tween, at) in children) if (time >= at && !tween.completed) tween.goTo(time - at);
    }

    public Sequence Append(Tween t) {
      t.pause();
      t.parent = this;
      children.Add((t, _duration));
      _duration += t.fullDuration;
      return this;
    }
  }

  public static class DOTween {
    public static Sequence Sequence() => new Sequence();
  }

  public static class TweenSettingsExtensions {
    public static T Play<T>(this T t) where T : Tween { t.play(); return t; }
    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    public static T From<T>(this T t) where T : Tweener { t.from(); return t; }

    /// <summary>
    /// Returns a plain enumerator, which must be yielded from a coroutine, where DOTween returns a
    /// YieldInstruction; it still ends once the tween completes or is killed.
    /// </summary>
    public static IEnumerator WaitForCompletion(this Tween t) {
      while (!t.completed && !t.killed) yield return null;
    }
  }

  sealed class DOTweenRunner : MonoBehaviour {
    static DOTweenRunner instance;
    static readonly List<Tween> live = new List<Tween>();

    internal static void add(Tween t) {
      if (!instance) {
        live.Clear();
        var go = new GameObject("[DOTween]");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<DOTweenRunner>();
      }
      if (!live.Contains(t)) live.Add(t);
    }

    internal static void remove(Tween t) => live.Remove(t);

    void Update() {
      foreach (var t in live.ToArray()) if (t.isPlaying) t.update(Time.deltaTime);
    }
  }
}
