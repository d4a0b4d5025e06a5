// Replacement for TLPLib's reactive streams (observables, subjects, subscriptions), written from their callers.
using System;
using System.Collections.Generic;
using System.Linq;
using com.tinylabproductions.TLPLib.Components.dispose;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;

namespace com.tinylabproductions.TLPLib.Reactive {
  public interface IObserver<in A> { void push(A value); }

  public interface ISubscription : IDisposable { bool unsubscribe(); }

  public interface IObservable<out A> {
    ISubscription subscribe(IDisposableTracker tracker, Act<A> onEvent);
    ISubscription subscribe(GameObject gameObject, Act<A> act) => ObservableOps.subscribe(this, gameObject, act);
  }

  public sealed class Subscription : ISubscription {
    Action onUnsubscribe;
    public Subscription(Action onUnsubscribe) { this.onUnsubscribe = onUnsubscribe; }
    internal bool isSubscribed => onUnsubscribe != null;
    public bool unsubscribe() {
      if (onUnsubscribe == null) return false;
      var a = onUnsubscribe;
      onUnsubscribe = null;
      a();
      return true;
    }
    public void Dispose() => unsubscribe();
  }

  public class Observable<A> : IObservable<A> {
    public static readonly IObservable<A> empty = new Observable<A>();

    readonly List<Tpl<Act<A>, Subscription>> observers = new List<Tpl<Act<A>, Subscription>>();

    public ISubscription subscribe(GameObject gameObject, Act<A> act) => ObservableOps.subscribe(this, gameObject, act);

    public ISubscription subscribe(IDisposableTracker tracker, Act<A> onEvent) {
      Subscription sub = null;
      sub = new Subscription(() => observers.RemoveAll(t => t._2 == sub));
      observers.Add(F.t(onEvent, sub));
      tracker.track(sub);
      return sub;
    }

    protected void submit(A value) {
      foreach (var t in observers.ToArray())
        if (t._2.isSubscribed) t._1(value);
    }
  }

  public class Subject<A> : Observable<A>, IObserver<A> {
    public void push(A value) => submit(value);
  }

  public static class Observable {
    static readonly Subject<Unit> frames = new Subject<Unit>();
    static GameObject driver;

    sealed class EveryFrameDriver : MonoBehaviour {
      void Update() => frames.push(F.unit);
    }

    sealed class EveryFrame : IObservable<Unit> {
      public ISubscription subscribe(IDisposableTracker tracker, Act<Unit> onEvent) {
        if (!driver) {
          driver = new GameObject("TLPLib Observable.everyFrame");
          driver.AddComponent<EveryFrameDriver>();
        }
        return frames.subscribe(tracker, onEvent);
      }
    }

    public static readonly IObservable<Unit> everyFrame = new EveryFrame();
  }

  sealed class AnonObservable<A> : IObservable<A> {
    readonly Func<IDisposableTracker, Act<A>, ISubscription> f;
    public AnonObservable(Func<IDisposableTracker, Act<A>, ISubscription> f) { this.f = f; }
    public ISubscription subscribe(IDisposableTracker tracker, Act<A> onEvent) => f(tracker, onEvent);
  }

  public static class ObservableOps {
    internal static ISubscription subscribe<A>(IObservable<A> o, GameObject gameObject, Act<A> act) {
      if (gameObject) return o.subscribe(gameObject.asDisposableTracker(), act);
      var sub = o.subscribe(NoOpDisposableTracker.instance, act);
      sub.unsubscribe();
      return sub;
    }

    public static ISubscription subscribeForOneEvent<A>(this IObservable<A> o, IDisposableTracker tracker, Act<A> act) {
      ISubscription sub = null;
      var fired = false;
      sub = o.subscribe(tracker, a => {
        if (fired) return;
        fired = true;
        sub?.unsubscribe();
        act(a);
      });
      if (fired) sub.unsubscribe();
      return sub;
    }

    public static IObservable<B> map<A, B>(this IObservable<A> o, Fn<A, B> f) =>
      new AnonObservable<B>((tracker, act) => o.subscribe(tracker, a => act(f(a))));

    public static IObservable<A> filter<A>(this IObservable<A> o, Fn<A, bool> p) =>
      new AnonObservable<A>((tracker, act) => o.subscribe(tracker, a => { if (p(a)) act(a); }));

    public static IObservable<A> join<A>(this IObservable<A> o, IObservable<A> other) => joinAll(new[] { o, other });

    public static IObservable<Unit> joinDiscard<A, B>(this IObservable<A> o, IObservable<B> other) =>
      joinAll(new[] { o.map(_ => F.unit), other.map(_ => F.unit) });

    public static IObservable<A> joinAll<A>(IEnumerable<IObservable<A>> observables) {
      var list = observables.ToArray();
      return new AnonObservable<A>((tracker, act) => {
        var inner = new DisposableTracker();
        foreach (var o in list) o.subscribe(inner, act);
        var sub = new Subscription(inner.Dispose);
        tracker.track(sub);
        return sub;
      });
    }

    public static Future<A> toFuture<A>(this IObservable<A> o) =>
      Future<A>.async(p => o.subscribeForOneEvent(NoOpDisposableTracker.instance, a => p.tryComplete(a)));
  }
}

namespace com.tinylabproductions.TLPLib.Extensions {
  public static class RxCollectionExts {
    public static Reactive.IObservable<A> joinAll<A>(this IEnumerable<Reactive.IObservable<A>> observables) =>
      Reactive.ObservableOps.joinAll(observables);
  }
}
