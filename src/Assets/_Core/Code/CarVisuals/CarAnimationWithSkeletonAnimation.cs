/*
 * Applies the computed speed as the Spine skeleton animation's timeScale, while menu updates leave
 * it untouched.
 */
using Spine.Unity;

namespace Assets.Code.CarVisuals {
  public class CarAnimationWithSkeletonAnimation : CarAnimationSimple {
    public SkeletonAnimation skeletonAnimation;

    public override void inMenuUpdate() {}

    protected override void setSpeed(float speed) {
      skeletonAnimation.timeScale = speed;
    }
  }
}
