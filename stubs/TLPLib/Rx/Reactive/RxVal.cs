// Replacement for TLPLib's reactive values (RxVal, RxRef and their combinators), written from their callers.
using System;
using System.Collections.Generic;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using UnityEngine;

namespace com.tinylabproductions.TLPLib.Reactive {
  public interface IRxVal<out A> : IObservable<A> { A value { get; } }

  public interface IRxRef<A> : IRxVal<A>, Ref<A> { new A value { get; set; } }

  public class RxVal<A> : IRxVal<A> {
    protected A _value;
    readonly Subject<A> changed = new Subject<A>();

    public RxVal(A initValue) { _value = initValue; }

    public A value => _value;

    protected bool set(A newValue) {
      if (EqualityComparer<A>.Default.Equals(_value, newValue)) return false;
      _value = newValue;
      changed.push(newValue);
      return true;
    }

    public ISubscription subscribe(GameObject gameObject, Act<A> act) => ObservableOps.subscribe(this, gameObject, act);

    public ISubscription subscribe(IDisposableTracker tracker, Act<A> onEvent) {
      var sub = changed.subscribe(tracker, onEvent);
      onEvent(_value);
      return sub;
    }

    public override string ToString() => $"RxVal({_value})";
  }

  public class RxRef<A> : RxVal<A>, IRxRef<A> {
    public RxRef(A initValue) : base(initValue) { }
    public new virtual A value { get => _value; set => set(value); }
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A value) => new RxRef<A>(value);
  }

  sealed class DerivedRxVal<A> : RxVal<A> {
    public DerivedRxVal(A initValue) : base(initValue) { }
    public static void update(ref DerivedRxVal<A> r, A a) {
      if (r == null) r = new DerivedRxVal<A>(a); else r.set(a);
    }
  }

  public static class RxVal {
    public static IRxVal<A> cached<A>(A value) => new RxVal<A>(value);

    public static IRxVal<B> map<A, B>(this IRxVal<A> src, Fn<A, B> f) {
      DerivedRxVal<B> r = null;
      src.subscribe(NoOpDisposableTracker.instance, a => DerivedRxVal<B>.update(ref r, f(a)));
      return r;
    }

    public static IRxVal<B> flatMap<A, B>(this IRxVal<A> src, Fn<A, IRxVal<B>> f) {
      DerivedRxVal<B> r = null;
      ISubscription inner = null;
      src.subscribe(NoOpDisposableTracker.instance, a => {
        inner?.unsubscribe();
        inner = f(a).subscribe(NoOpDisposableTracker.instance, b => DerivedRxVal<B>.update(ref r, b));
      });
      return r;
    }

    public static IRxVal<R> zip<A, B, R>(this IRxVal<A> a, IRxVal<B> b, Fn<A, B, R> f) {
      DerivedRxVal<R> r = null;
      void upd() => DerivedRxVal<R>.update(ref r, f(a.value, b.value));
      a.subscribe(NoOpDisposableTracker.instance, _ => upd());
      b.subscribe(NoOpDisposableTracker.instance, _ => upd());
      return r;
    }

    public static IRxVal<R> zip<A, B, C, R>(this IRxVal<A> a, IRxVal<B> b, IRxVal<C> c, Func<A, B, C, R> f) {
      DerivedRxVal<R> r = null;
      void upd() => DerivedRxVal<R>.update(ref r, f(a.value, b.value, c.value));
      a.subscribe(NoOpDisposableTracker.instance, _ => upd());
      b.subscribe(NoOpDisposableTracker.instance, _ => upd());
      c.subscribe(NoOpDisposableTracker.instance, _ => upd());
      return r;
    }

    public static IObservable<Tpl<A, A>> changes<A>(this IRxVal<A> src) =>
      new AnonObservable<Tpl<A, A>>((tracker, act) => {
        var first = true;
        var last = src.value;
        return src.subscribe(tracker, a => {
          if (first) { first = false; return; }
          var old = last;
          last = a;
          act(F.t(old, a));
        });
      });
  }
}

namespace com.tinylabproductions.TLPLib.binding.Unity {
  public static class RxBindExts {
    public static ISubscription bind<A>(
      this IRxVal<A> rx, IDisposableTracker tracker, Fn<A, Concurrent.Coroutine> f
    ) {
      Concurrent.Coroutine current = null;
      var sub = rx.subscribe(tracker, a => {
        current?.stop();
        current = f(a);
      });
      tracker.track(new Subscription(() => current?.stop()));
      return sub;
    }
  }
}
