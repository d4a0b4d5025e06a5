/*
 * Immutable value bundle of car tuning: max speed, tire friction, forward and backward
 * CarAcceleration curves, and a Tilt pair of speed and strength. Equality compares every field
 * with float Equals, and the hash folds every field in the same order with multiply-by-397 and
 * XOR, so equal values give equal hashes.
 */
using System;
using Assets.Code.Utils;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// The acceleration fields reuse Car.CarAcceleration, so two properties are equal only if both
  /// curves match in all three floats.
  /// </summary>
  public struct CarProperties : IEquatable<CarProperties> {
    public readonly float maxSpeed;
    public readonly float tireFriction;
    public readonly Car.CarAcceleration forwardAcceleration;
    public readonly Car.CarAcceleration backwardAcceleration;
    public readonly Tilt tilt;

    public CarProperties(float maxSpeed, float tireFriction, Car.CarAcceleration forwardAcceleration, Car.CarAcceleration backwardAcceleration, Tilt tilt) {
      this.maxSpeed = maxSpeed;
      this.tireFriction = tireFriction;
      this.forwardAcceleration = forwardAcceleration;
      this.backwardAcceleration = backwardAcceleration;
      this.tilt = tilt;
    }

    /// <summary>
    /// Tilt speed and strength kept together; equality and hashing cover both fields.
    /// </summary>
    public struct Tilt : IEquatable<Tilt> {
      public readonly float tiltSpeed;
      public readonly float tiltStrength;

      public Tilt(float tiltSpeed, float tiltStrength) {
        this.tiltSpeed = tiltSpeed;
        this.tiltStrength = tiltStrength;
      }

      public override string ToString() => $"Tilt(tiltSpeed: {tiltSpeed}, tiltStrength: {tiltStrength})";
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          // unchecked lets the multiply wrap instead of throwing on overflow.
          hashCode = (hashCode*397) ^ tiltSpeed.GetHashCode();
          hashCode = (hashCode*397) ^ tiltStrength.GetHashCode();
          return hashCode;
        }
      }
      public bool Equals(Tilt other) => tiltSpeed.Equals(other.tiltSpeed) && tiltStrength.Equals(other.tiltStrength);
      public override bool Equals(object obj) => obj is Tilt && Equals((Tilt) obj);
      public static bool operator ==(Tilt left, Tilt right) => left.Equals(right);
      public static bool operator !=(Tilt left, Tilt right) => !left.Equals(right);
    }

    public override string ToString() => $"CarProperties(maxSpeed: {maxSpeed}, tireFriction: {tireFriction}, forwardAcceleration: {forwardAcceleration}, backwardAcceleration: {backwardAcceleration}, tilt: {tilt})";
    /// <summary>
    /// Field order in the fold matters: swapping maxSpeed and tireFriction values yields a
    /// different hash.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode*397) ^ maxSpeed.GetHashCode();
        hashCode = (hashCode*397) ^ tireFriction.GetHashCode();
        hashCode = (hashCode*397) ^ forwardAcceleration.GetHashCode();
        hashCode = (hashCode*397) ^ backwardAcceleration.GetHashCode();
        hashCode = (hashCode*397) ^ tilt.GetHashCode();
        return hashCode;
      }
    }
    /// <summary>
    /// Float Equals treats NaN as equal to NaN, so properties holding NaN still compare equal to
    /// themselves.
    /// </summary>
    public bool Equals(CarProperties other) => maxSpeed.Equals(other.maxSpeed) && tireFriction.Equals(other.tireFriction) && forwardAcceleration.Equals(other.forwardAcceleration) && backwardAcceleration.Equals(other.backwardAcceleration) && tilt.Equals(other.tilt);
    public override bool Equals(object obj) => obj is CarProperties && Equals((CarProperties) obj);
    public static bool operator ==(CarProperties left, CarProperties right) => left.Equals(right);
    public static bool operator !=(CarProperties left, CarProperties right) => !left.Equals(right);
  }
}
