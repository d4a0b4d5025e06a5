// Replacement for TLPLib's Unit, Fn/Act delegates and Tpl tuples, written from their callers.
using System;
using System.Collections.Generic;

namespace com.tinylabproductions.TLPLib.Functional {
  public struct Unit : IEquatable<Unit> {
    public static readonly Unit instance = new Unit();
    public bool Equals(Unit other) => true;
    public override bool Equals(object obj) => obj is Unit;
    public override int GetHashCode() => 0;
    public override string ToString() => "()";
  }

  public delegate R Fn<in A, out R>(A a);
  public delegate R Fn<in A1, in A2, out R>(A1 a1, A2 a2);
  public delegate void Act<in A>(A a);

  public struct Tpl<P1, P2> : IEquatable<Tpl<P1, P2>> {
    public readonly P1 _1;
    public readonly P2 _2;
    public Tpl(P1 p1, P2 p2) { _1 = p1; _2 = p2; }
    public void Deconstruct(out P1 p1, out P2 p2) { p1 = _1; p2 = _2; }
    public bool Equals(Tpl<P1, P2> o) =>
      EqualityComparer<P1>.Default.Equals(_1, o._1) && EqualityComparer<P2>.Default.Equals(_2, o._2);
    public override bool Equals(object obj) => obj is Tpl<P1, P2> t && Equals(t);
    public override int GetHashCode() => HashCode.Combine(_1, _2);
    public override string ToString() => $"({_1},{_2})";
  }

  public struct Tpl<P1, P2, P3> : IEquatable<Tpl<P1, P2, P3>> {
    public readonly P1 _1;
    public readonly P2 _2;
    public readonly P3 _3;
    public Tpl(P1 p1, P2 p2, P3 p3) { _1 = p1; _2 = p2; _3 = p3; }
    public void Deconstruct(out P1 p1, out P2 p2, out P3 p3) { p1 = _1; p2 = _2; p3 = _3; }
    public bool Equals(Tpl<P1, P2, P3> o) =>
      EqualityComparer<P1>.Default.Equals(_1, o._1) && EqualityComparer<P2>.Default.Equals(_2, o._2)
      && EqualityComparer<P3>.Default.Equals(_3, o._3);
    public override bool Equals(object obj) => obj is Tpl<P1, P2, P3> t && Equals(t);
    public override int GetHashCode() => HashCode.Combine(_1, _2, _3);
    public override string ToString() => $"({_1},{_2},{_3})";
  }
}
