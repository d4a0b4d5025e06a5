using System;
using Assets.Code.Cars.assets;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.CarVisuals {
  /// <summary>
  /// This animation is set with either animation speed(Spine) or (timeScale)
  /// which itself dictates how fast the car is rotating it`s wheel
  /// </summary>
  public abstract class CarAnimationSimple : CarAnimationBase {
    /// <summary>
    /// If visuals animation is faster than actual wheel rotation animation should be slower, and vice versa
    /// So while lower value means slower animation, but in case a visual part of
    /// car which is supposed to be rotated as a wheel inherited some other part
    /// with different animation speed(like 2 chassi`s)
    /// </summary>
    public CarSprites.AnimatorSpeedType animatorSpeedType = CarSprites.AnimatorSpeedType.LeftWheelRotation;
    /// <summary>
    /// Not initialized, so it is 0 unless set in the inspector, and every scaled speed is then 0.
    /// </summary>
    public float animatorSpeedRatio;
    public CarSprites.AnimatorClampType animatorClampType = CarSprites.AnimatorClampType.NonClamped;
    /// <summary>
    /// Caps the magnitude in both directions, e.g. ±10000 by default.
    /// </summary>
    public float animationMaxSpeed = 10000;
    public bool stopAnimationWhenReleased;

    protected abstract void setSpeed(float speed);

    public override void update(BaseCar car, Option<CarAudioPlayer> maybeCarAudio, BaseCar.DriveMode driveMode, int lastWheelCollision) {
      // When released with stopAnimationWhenReleased on, the speed is forced to 0 and the car is
      // not sampled.
      var animationNeedsToStop = stopAnimationWhenReleased && driveMode == BaseCar.DriveMode.Nothing;
      // Example: left wheel angularVelocity -300 with ratio 0.5 gives 300, then 150, which is well
      // inside ±10000.
      var animatorSpeedSigned = animationNeedsToStop
        ? 0
        : Mathf.Clamp(
          animatorScale(animatorSpeed(animatorSpeedType, car)),
          -animationMaxSpeed, animationMaxSpeed
        );

      setSpeed(animatorSpeedSigned);
    }
    
    public static float animatorSpeed(
      CarSprites.AnimatorSpeedType animatorSpeedType,
      BaseCar car
    ) {
      switch (animatorSpeedType) {
        case CarSprites.AnimatorSpeedType.LeftWheelRotation:
          // The sign is flipped. Cars that are not BaseCarWithWheels give 0, and leftWheel is then
          // never touched.
          return -((car as BaseCarWithWheels)?.leftWheel.angularVelocity ?? 0);
        case CarSprites.AnimatorSpeedType.BodyVelocityX:
          return car.body.velocity.x;
        default: throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Example with speed -4 and ratio 2: NonClamped gives -8, ClampedToZero gives 0, and Mirrored
    /// gives 8, so reverse motion plays forward.
    /// </summary>
    public float animatorScale(float speed) {
      switch (animatorClampType) {
        case CarSprites.AnimatorClampType.NonClamped:
          return speed * animatorSpeedRatio;
        case CarSprites.AnimatorClampType.ClampedToZero:
          return Mathf.Max(speed * animatorSpeedRatio, 0);
        case CarSprites.AnimatorClampType.Mirrored:
          return Mathf.Abs(speed * animatorSpeedRatio);
        default: throw new ArgumentOutOfRangeException();
      }
    }
  }
}
