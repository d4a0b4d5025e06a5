/*
 * When the car is in the air, this switches the Spine skeleton to the configured in-air animation
 * and sets timeScaleMinimum to 1 on the entry now playing on track 0.
 */
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;
using Spine.Unity;

namespace Assets.Code.CarVisuals {
  public class MultipleCarAnimations : MultipleCarAnimationsBase {
    [SerializeField, SpineAnimation("", "")] string inAirAnimationName;

    protected override void setInAirAnimation(BaseCar car) {
      skeletonAnimation.AnimationName = inAirAnimationName;
      skeletonAnimation.state.GetCurrent(0).timeScaleMinimum = 1;
    }
  }
}
