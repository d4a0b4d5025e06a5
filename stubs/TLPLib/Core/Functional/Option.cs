// Replacement for TLPLib's Option<A> (Some/None), written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace com.tinylabproductions.TLPLib.Functional {
  public struct None {
    public static readonly None instance = new None();
  }

  public struct Option<A> : IEquatable<Option<A>>, IEnumerable<A> {
    public static readonly Option<A> None = new Option<A>();
    readonly A value;
    public readonly bool isSome;
    public Option(A value) { this.value = value; isSome = true; }

    public bool isNone => !isSome;
    public A get => isSome ? value : throw new InvalidOperationException("Option#get on None");
    public A __unsafeGetValue => value;
    public A getOrThrow(string message) => isSome ? value : throw new InvalidOperationException(message);
    public A getOrElse(A other) => isSome ? value : other;
    public A getOrElse(Func<A> other) => isSome ? value : other();
    public Option<B> map<B>(Func<A, B> f) => isSome ? new Option<B>(f(value)) : Option<B>.None;
    public Option<B> flatMap<B>(Func<A, Option<B>> f) => isSome ? f(value) : Option<B>.None;
    public B fold<B>(B ifEmpty, Func<A, B> ifSome) => isSome ? ifSome(value) : ifEmpty;
    public B fold<B>(Func<B> ifEmpty, Func<A, B> ifSome) => isSome ? ifSome(value) : ifEmpty();
    public bool valueOut(out A a) { a = value; return isSome; }

    public static implicit operator Option<A>(None _) => None;
    public static Option<A> operator |(Option<A> a, Option<A> b) => a.isSome ? a : b;
    public bool Equals(Option<A> o) =>
      isSome == o.isSome && (!isSome || EqualityComparer<A>.Default.Equals(value, o.value));
    public override bool Equals(object obj) => obj is Option<A> o && Equals(o);
    public override int GetHashCode() => isSome ? EqualityComparer<A>.Default.GetHashCode(value) : 0;
    public override string ToString() => isSome ? $"Some({value})" : "None";
    public IEnumerator<A> GetEnumerator() { if (isSome) yield return value; }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
