// Replacement for TLPLib's small data types (Percentage, FRange, Point2D, Rng, ErrorMsg), written from their callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.tinylabproductions.TLPLib.Data {
  public struct Percentage {
    public readonly float value;
    public Percentage(float value) { this.value = Mathf.Clamp01(value); }
    public override string ToString() => $"{value * 100}%";
  }

  [Serializable]
  public struct FRange {
    [SerializeField] float _from, _to;
    public float from => _from;
    public float to => _to;
    public FRange(float from, float to) { _from = from; _to = to; }
    public float random => UnityEngine.Random.Range(_from, _to);
    public override string ToString() => $"({_from}..{_to})";
  }

  public struct Point2D : IEquatable<Point2D> {
    public readonly int x, y;
    public Point2D(int x, int y) { this.x = x; this.y = y; }

    public static Point2D operator +(Point2D a, Point2D b) => new Point2D(a.x + b.x, a.y + b.y);
    public static bool operator ==(Point2D a, Point2D b) => a.Equals(b);
    public static bool operator !=(Point2D a, Point2D b) => !a.Equals(b);

    // Every point of the square of the given radius around this one, this one excluded.
    public IEnumerable<Point2D> around(uint radius) {
      var r = (int) radius;
      for (var dy = -r; dy <= r; dy++)
        for (var dx = -r; dx <= r; dx++)
          if (dx != 0 || dy != 0) yield return new Point2D(x + dx, y + dy);
    }

    public bool Equals(Point2D o) => x == o.x && y == o.y;
    public override bool Equals(object obj) => obj is Point2D p && Equals(p);
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => $"({x},{y})";
  }

  // xorshift64* generator; a mutable struct passed by ref.
  public struct Rng {
    ulong state;
    public Rng(ulong seed) { state = seed == 0 ? 0x9E3779B97F4A7C15UL : seed; }
    public static Rng now => new Rng((ulong) DateTime.Now.Ticks);

    ulong nextULong() {
      state ^= state >> 12; state ^= state << 25; state ^= state >> 27;
      return state * 0x2545F4914F6CDD1DUL;
    }

    public int nextIntInRange(int from, int toExclusive) =>
      toExclusive <= from ? from : from + (int) (nextULong() % (ulong) (toExclusive - from));

    public float nextFloatInRange(float from, float to) => from + (to - from) * (nextULong() >> 40) / (float) (1UL << 24);
  }

  public sealed class ErrorMsg {
    public readonly string s;
    public readonly UnityEngine.Object context;
    public ErrorMsg(string s, UnityEngine.Object context = null) { this.s = s; this.context = context; }
    public override string ToString() => context == null ? s : $"{s} (context: {context})";
  }
}
