// Replacement for TLPLib's NonEmpty<A> (a collection known to have elements), written from its callers.
using System.Collections.Immutable;
using com.tinylabproductions.TLPLib.Functional;

namespace com.tinylabproductions.TLPLib.Collection {
  public struct NonEmpty<A> {
    public readonly A a;
    internal NonEmpty(A a) { this.a = a; }
    public override string ToString() => $"NonEmpty({a})";
  }

  public static class NonEmpty {
    static Option<NonEmpty<C>> check<C>(C c, int count) =>
      count > 0 ? F.some(new NonEmpty<C>(c)) : F.none<NonEmpty<C>>();

    public static Option<NonEmpty<ImmutableArray<A>>> toNonEmpty<A>(this ImmutableArray<A> c) => check(c, c.IsDefault ? 0 : c.Length);
    public static Option<NonEmpty<ImmutableList<A>>> toNonEmpty<A>(this ImmutableList<A> c) => check(c, c.Count);
    public static Option<NonEmpty<A[]>> toNonEmpty<A>(this A[] c) => check(c, c?.Length ?? 0);
  }
}
