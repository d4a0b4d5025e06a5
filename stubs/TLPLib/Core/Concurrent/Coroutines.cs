// Replacement for TLPLib's Coroutine/UnityCoroutine, ASync and CoroutineInterval, running on the Unity stand-in's coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using com.tinylabproductions.TLPLib.Data;
using UnityEngine;

namespace com.tinylabproductions.TLPLib.Concurrent {
  public interface Coroutine : IDisposable {
    event Action onFinish;
    void stop();
  }

  public sealed class UnityCoroutine : Coroutine {
    readonly MonoBehaviour behaviour;
    readonly UnityEngine.Coroutine handle;
    bool stopped;
    Action _onFinish;

    public bool finished { get; private set; }

    public event Action onFinish {
      add { if (finished) value(); else _onFinish += value; }
      remove { _onFinish -= value; }
    }

    public UnityCoroutine(MonoBehaviour behaviour, IEnumerator enumerator) {
      this.behaviour = behaviour;
      handle = behaviour.StartCoroutine(run(enumerator));
    }

    IEnumerator run(IEnumerator e) {
      while (!stopped && e.MoveNext()) yield return e.Current;
      if (stopped) yield break;
      finished = true;
      var f = _onFinish; _onFinish = null;
      f?.Invoke();
    }

    public void stop() {
      if (finished || stopped) return;
      stopped = true;
      if (behaviour && handle != null) behaviour.StopCoroutine(handle);
    }

    public void Dispose() => stop();
  }

  public enum TimeScale : byte { Unity }

  public static class ASync {
    sealed class ASyncHelperBehaviour : MonoBehaviour { }

    static ASyncHelperBehaviour _helper;
    static MonoBehaviour helper {
      get {
        if (!_helper) {
          var go = new GameObject("ASync helper");
          UnityEngine.Object.DontDestroyOnLoad(go);
          _helper = go.AddComponent<ASyncHelperBehaviour>();
        }
        return _helper;
      }
    }

    public static Coroutine StartCoroutine(IEnumerator coroutine) => new UnityCoroutine(helper, coroutine);

    public static Coroutine NextFrame(Action action) => NextFrame(helper, action);
    public static Coroutine NextFrame(MonoBehaviour behaviour, Action action) =>
      new UnityCoroutine(behaviour, nextFrameEnum(action));

    static IEnumerator nextFrameEnum(Action action) {
      yield return null;
      action();
    }

    public static Coroutine WithDelay(
      float seconds, Action action, MonoBehaviour behaviour = null, TimeScale timeScale = TimeScale.Unity
    ) => new UnityCoroutine(behaviour ? behaviour : helper, withDelayEnum(seconds, action));

    public static Coroutine WithDelay(
      Duration duration, Action action, MonoBehaviour behaviour = null, TimeScale timeScale = TimeScale.Unity
    ) => WithDelay(duration.seconds, action, behaviour, timeScale);

    static IEnumerator withDelayEnum(float seconds, Action action) {
      var end = Time.time + seconds;
      while (Time.time < end) yield return null;
      action();
    }

    public static Coroutine EveryFrame(Func<bool> f) => EveryFrame(helper, f);
    public static Coroutine EveryFrame(MonoBehaviour behaviour, Func<bool> f) =>
      new UnityCoroutine(behaviour, everyFrameEnum(f));

    static IEnumerator everyFrameEnum(Func<bool> f) {
      while (f()) yield return null;
    }

    public static Coroutine EveryXSeconds(float seconds, MonoBehaviour behaviour, Func<bool> f) =>
      new UnityCoroutine(behaviour, everyXSecondsEnum(seconds, f));

    static IEnumerator everyXSecondsEnum(float seconds, Func<bool> f) {
      var next = Time.time + seconds;
      while (true) {
        while (Time.time < next) yield return null;
        next += seconds;
        if (!f()) yield break;
      }
    }
  }

  public sealed class TimeContext {
    public static readonly TimeContext realTimeButPauseWhenAdIsShowing = new TimeContext(() => Time.unscaledTime);

    readonly Func<float> now;
    TimeContext(Func<float> now) { this.now = now; }
    public float passedSinceStartup => now();
  }

  // Progress (0 to below 1) of a time interval, sampled once per step; ends when the interval has passed.
  public sealed class CoroutineInterval : IEnumerable<Percentage> {
    readonly Duration duration;
    readonly TimeContext timeContext;

    public CoroutineInterval(Duration duration, TimeContext timeContext) {
      this.duration = duration;
      this.timeContext = timeContext;
    }

    public IEnumerator<Percentage> GetEnumerator() {
      var start = timeContext.passedSinceStartup;
      while (true) {
        var passed = timeContext.passedSinceStartup - start;
        if (passed >= duration.seconds) yield break;
        yield return new Percentage(passed / duration.seconds);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
