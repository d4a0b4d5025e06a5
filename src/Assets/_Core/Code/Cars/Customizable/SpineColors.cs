/*
 * Helpers for Spine two-color tinting: one enables tint-black on a renderer, the other sets a
 * slot's colors.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine {
  public static class Spine2ColorHelper {
    public static void set2ColorsMode(SkeletonRenderer skeletonRenderer) => skeletonRenderer.tintBlack = true;
  }
}

namespace Code.Extensions {
  public static class SlotExts {
    /// <summary>
    /// multiply fills the slot's main RGBA color, and overlay fills the dark RGB color.
    /// </summary>
    public static void Set2Colors(this Slot slot, Color overlay, Color multiply) {
      slot.r = multiply.r;
      slot.g = multiply.g;
      slot.b = multiply.b;
      slot.a = multiply.a;
      slot.r2 = overlay.r;
      slot.g2 = overlay.g;
      slot.b2 = overlay.b;
    }
  }
}
