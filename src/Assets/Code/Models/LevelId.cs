/*
 * Defines value-type level identifiers: a number wrapper, and a world name paired with a number.
 * Both compare by value, so they work as dictionary keys.
 */
using System;

namespace Assets.Code.Models {
  public struct LevelNumber : IEquatable<LevelNumber> {
    public readonly int value;

    public LevelNumber(int value) {
      this.value = value;
    }

    public override string ToString() => value.ToString();
    public override int GetHashCode() => value;
    public bool Equals(LevelNumber other) => value == other.value;
    public override bool Equals(object obj) => obj is LevelNumber && Equals((LevelNumber) obj);
    public static bool operator ==(LevelNumber left, LevelNumber right) => left.Equals(right);
    public static bool operator !=(LevelNumber left, LevelNumber right) => !left.Equals(right);
  }

  public struct LevelId : IEquatable<LevelId> {
    public readonly string world;
    public readonly LevelNumber level;

    public LevelId(string world, LevelNumber level) {
      this.world = world;
      this.level = level;
    }

    /// <summary>
    /// The explicit cast drops the world and keeps only the level number.
    /// </summary>
    public static explicit operator LevelNumber(LevelId id) => id.level;
    public override string ToString() => $"{world} level {level}";
    /// <summary>
    /// Multiplies the world's hash by 397, or uses 0 for a null world, then XORs in the level hash.
    /// Unchecked lets the multiplication wrap instead of throwing.
    /// </summary>
    public override int GetHashCode() {
      unchecked { return ((world != null ? world.GetHashCode() : 0) * 397) ^ level.GetHashCode(); }
    }
    public bool Equals(LevelId other) => world == other.world && level == other.level;
    public override bool Equals(object obj) => obj is LevelId && Equals((LevelId) obj);
  }
}
