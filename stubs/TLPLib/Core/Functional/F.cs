// Replacement for TLPLib's F helpers (some/none/opt/t/unit/lazy...), written from their callers.
using System;

namespace com.tinylabproductions.TLPLib.Functional {
  public static class F {
    public static readonly Unit unit = Unit.instance;
    public static readonly None none_ = None.instance;
    public static Option<A> some<A>(A a) => new Option<A>(a);
    public static Option<A> none<A>() => Option<A>.None;
    public static Option<A> opt<A>(A a) =>
      a is UnityEngine.Object uo ? (uo != null ? new Option<A>(a) : Option<A>.None)
      : a != null ? new Option<A>(a) : Option<A>.None;
    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);
    public static Tpl<A, B, C> t<A, B, C>(A a, B b, C c) => new Tpl<A, B, C>(a, b, c);
    public static LazyVal<A> lazy<A>(Func<A> f) => new LazyValImpl<A>(f);
    public static A[] emptyArray<A>() => Array.Empty<A>();
    public static readonly IDisposable emptyDisposable = new EmptyDisposable();
    sealed class EmptyDisposable : IDisposable { public void Dispose() { } }
    public static bool and2(bool a, bool b) => a && b;
  }

  public static class OptionCreateExts {
    public static Option<A> some<A>(this A a) => new Option<A>(a);
    public static Option<A> opt<A>(this A a) => F.opt(a);
    public static Option<A> opt<A>(this bool condition, A a) => condition ? new Option<A>(a) : Option<A>.None;
  }

  public interface LazyVal<out A> {
    A strict { get; }
  }

  public static class LazyValExts {
    public static LazyVal<B> lazyMap<A, B>(this LazyVal<A> lazy, Func<A, B> f) => F.lazy(() => f(lazy.strict));
  }

  public sealed class LazyValImpl<A> : LazyVal<A> {
    readonly Func<A> f;
    A value;
    bool isCompleted;
    public LazyValImpl(Func<A> f) { this.f = f; }
    public A strict {
      get {
        if (!isCompleted) { value = f(); isCompleted = true; }
        return value;
      }
    }
  }
}
