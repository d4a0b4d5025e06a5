// Replacement for TLPLib's typeclasses (Comparable, Str), written from their callers.
using System;

namespace com.tinylabproductions.TLPLib.Data.typeclasses {
  public interface Comparable<in A> { int compare(A a1, A a2); }

  public static class Comparable {
    public static Comparable<A> lambda<A>(Func<A, A, int> compare) => new Lambda<A>(compare);
    public static A max<A>(this A a1, A a2, Comparable<A> cmp) => cmp.compare(a1, a2) >= 0 ? a1 : a2;

    sealed class Lambda<A> : Comparable<A> {
      readonly Func<A, A, int> f;
      public Lambda(Func<A, A, int> f) { this.f = f; }
      public int compare(A a1, A a2) => f(a1, a2);
    }
  }

  public static class Str {
    public static string s<A>(A a) => a == null ? "null" : a.ToString();
  }
}
