// Replacement for TLPLib's Future<A>/Promise<A>: a value that completes once, with callbacks, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.tinylabproductions.TLPLib.Functional;

namespace com.tinylabproductions.TLPLib.Concurrent {
  public interface Promise<in A> {
    void complete(A a);
    bool tryComplete(A a);
  }

  public sealed class Future<A> : Promise<A> {
    Option<A> _value;
    List<Action<A>> listeners = new List<Action<A>>();

    public Option<A> value => _value;
    public bool isCompleted => _value.isSome;

    public static Future<A> successful(A a) { var f = new Future<A>(); f.complete(a); return f; }
    public static Future<A> async(Action<Promise<A>> body) { var f = new Future<A>(); body(f); return f; }

    public void complete(A a) {
      if (!tryComplete(a)) throw new InvalidOperationException($"Future already completed with {_value}, tried {a}");
    }

    public bool tryComplete(A a) {
      if (_value.isSome) return false;
      _value = new Option<A>(a);
      var ls = listeners; listeners = null;
      foreach (var l in ls) l(a);
      return true;
    }

    public void onComplete(Action<A> f) {
      if (_value.isSome) f(_value.__unsafeGetValue); else listeners.Add(f);
    }

    public IDisposable onCompleteCancellable(Action<A> f) {
      var cancelled = false;
      onComplete(a => { if (!cancelled) f(a); });
      return new Disposer(() => cancelled = true);
    }

    public Future<B> map<B>(Func<A, B> f) => Future<B>.async(p => onComplete(a => p.complete(f(a))));

    public IEnumerator coroutineWait() {
      while (!isCompleted) yield return null;
    }

    public override string ToString() => $"Future({_value})";

    sealed class Disposer : IDisposable {
      readonly Action a;
      public Disposer(Action a) { this.a = a; }
      public void Dispose() => a();
    }
  }

  public static class Future {
    public static Future<A> successful<A>(A a) => Future<A>.successful(a);

    public static Future<Unit> fromCoroutine(Coroutine coroutine) =>
      Future<Unit>.async(p => coroutine.onFinish += () => p.complete(F.unit));

    public static Future<A> firstOf<A>(IEnumerable<Future<A>> futures) =>
      Future<A>.async(p => { foreach (var f in futures) f.onComplete(a => p.tryComplete(a)); });

    public static Future<A[]> sequence<A>(this IEnumerable<Future<A>> futures) {
      var list = futures.ToArray();
      var results = new A[list.Length];
      var left = list.Length;
      return Future<A[]>.async(p => {
        if (left == 0) { p.complete(results); return; }
        for (var i = 0; i < list.Length; i++) {
          var idx = i;
          list[i].onComplete(a => { results[idx] = a; if (--left == 0) p.complete(results); });
        }
      });
    }
  }
}
