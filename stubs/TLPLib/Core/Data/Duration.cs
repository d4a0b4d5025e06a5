// Replacement for TLPLib's Duration (a time span in milliseconds, serializable), written from its callers.
using System;
using com.tinylabproductions.TLPLib.Data.typeclasses;
using UnityEngine;

namespace com.tinylabproductions.TLPLib.Data {
  [Serializable]
  public struct Duration : IEquatable<Duration> {
    public static readonly Duration zero = new Duration(0);
    public static readonly Comparable<Duration> comparable = Comparable.lambda<Duration>((a, b) => a.millis.CompareTo(b.millis));

    [SerializeField] int _millis;
    public int millis => _millis;
    public float seconds => _millis / 1000f;

    public Duration(int millis) { _millis = millis; }
    public static Duration fromSeconds(float seconds) => new Duration((int) Math.Round(seconds * 1000));

    public static Duration operator -(Duration a, Duration b) => new Duration(a._millis - b._millis);
    public bool Equals(Duration o) => _millis == o._millis;
    public override bool Equals(object obj) => obj is Duration d && Equals(d);
    public override int GetHashCode() => _millis;
    public override string ToString() => $"{seconds}s";
  }

  public static class DurationExts {
    public static Duration seconds(this int s) => new Duration(s * 1000);
    public static Duration seconds(this float s) => Duration.fromSeconds(s);
  }
}
