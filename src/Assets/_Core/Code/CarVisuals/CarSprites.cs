/*
 * Groups two byte-backed enums that have no behaviour of their own.
 */
namespace Assets.Code.Cars.assets {
  public static class CarSprites {
    public enum AnimatorSpeedType : byte { LeftWheelRotation, BodyVelocityX }
    public enum AnimatorClampType : byte { NonClamped, ClampedToZero, Mirrored }
  }
}
