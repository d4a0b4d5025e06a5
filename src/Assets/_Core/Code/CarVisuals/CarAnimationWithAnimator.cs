/*
 * Drives an Animator's "speed" float parameter, setting it to 1 in menus and to the computed speed
 * during play, and only while the animator is active and enabled.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.CarVisuals {
  public class CarAnimationWithAnimator : CarAnimationSimple {
    [NotNull] public Animator animator;

    public override void inMenuUpdate() {
      if (animator.isActiveAndEnabled) animator.SetFloat("speed", 1);
    }

    protected override void setSpeed(float speed) {
      if (animator.isActiveAndEnabled) animator.SetFloat("speed", speed);
    }
  }
}
