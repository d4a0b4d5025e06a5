/*
 * Base for car visuals that play a Spine animation chosen by car speed. Each update does nothing
 * when isEnabled is false. Otherwise it treats the car as airborne once lastWheelCollision reaches
 * framesToRegisterAirTime and calls setInAirAnimation, which is empty here. On the ground it calls
 * setGroundAnimation, which picks an entry from animations by speed threshold and sets its name
 * and time scale. Audio clips are swapped only when custom sounds are on and a car audio player is
 * present. Subclasses change behaviour by overriding the two hooks.
 */
using System;
using com.tinylabproductions.TLPLib.Functional;
using JetBrains.Annotations;
using Assets.Code.Cars.assets;
using Spine.Unity;
using AdvancedInspector;
using UnityEngine;

namespace Assets.Code.CarVisuals
{
  public abstract class MultipleCarAnimationsBase : CarAnimationBase
  {
    [SerializeField] protected CarSprites.AnimatorSpeedType animatorSpeedType =
      CarSprites.AnimatorSpeedType.LeftWheelRotation;
    [SerializeField] protected float animationMaxSpeed = 10000;
    [SerializeField] protected float animationMinSpeed = -10000;
    [SerializeField] private int framesToRegisterAirTime = 10;
    [SerializeField, NotNull] protected SkeletonAnimation skeletonAnimation;
    [SerializeField, Help(HelpType.Info, "If set to true all audio clips in animations will be used (None disables the sound), otherwise fields will be ignored.")]
    private bool _enableCustomSoundsForAnimations = false;
    [SerializeField] private AudioClip inAirAnimationAudioClip;
    [SerializeField] private AnimationBasedOnSpeed[] animations;

    public bool isEnabled { get; set; } = true;

    public override void inMenuUpdate()
    {
    }

    public override void update(
      BaseCar car,
      Option<CarAudioPlayer> maybeCarAudio,
      BaseCar.DriveMode driveMode,
      int lastWheelCollision
    )
    {
      if (!isEnabled) return;
      // With the default of 10, a value of 10 counts as in air and 9 as on the ground.
      if (lastWheelCollision >= framesToRegisterAirTime)
      {
        setInAirAnimation(car);
        if (_enableCustomSoundsForAnimations && maybeCarAudio.valueOut(out var carAudio))
          carAudio.changeAudioClip(inAirAnimationAudioClip, false);
      }
      else
      {
        setGroundAnimation(car,maybeCarAudio);
      }
    }

    protected virtual void setInAirAnimation(BaseCar car)
    {
    }

    protected virtual void setGroundAnimation(BaseCar car, Option<CarAudioPlayer> maybeCarAudio)
    {
      // animations must hold at least one entry. The last entry whose threshold is at or below the
      // speed wins, and the first entry is used when none match. With thresholds 0, 5, 20 and
      // speed 7, the 5 entry is chosen.
      var currentAnimation = animations[0];
      var animatorSpeed = CarAnimationSimple.animatorSpeed(animatorSpeedType, car);
      foreach (var anim in animations)
      {
        if (animatorSpeed >= anim.speedThreshold)
        {
          currentAnimation = anim;
        }
      }

      // ignoreSpeedRatio keeps the current timeScale. Otherwise speed 50 with ratio 0.2 gives 10,
      // which is inside the default ±10000 clamp.
      float targetSpeed = currentAnimation.ignoreSpeedRatio
        ? skeletonAnimation.timeScale
        : Mathf.Clamp(animatorSpeed * currentAnimation.speedRatio, animationMinSpeed, animationMaxSpeed);

      skeletonAnimation.AnimationName = currentAnimation.animationName;
      skeletonAnimation.timeScale = targetSpeed;
      
      if (_enableCustomSoundsForAnimations && maybeCarAudio.valueOut(out var carAudio))
        carAudio.changeAudioClip(currentAnimation.audioClip, false);
    }

    /// <summary>
    /// One speed band: its animation, the threshold that activates it, the speed-to-timescale ratio
    /// and its clip.
    /// </summary>
    [Serializable]
    public struct AnimationBasedOnSpeed
    {
      [SpineAnimation]
      public string animationName;
      public bool ignoreSpeedRatio;
      public float speedThreshold;
      public float speedRatio;
      public AudioClip audioClip;
    }
  }
}
