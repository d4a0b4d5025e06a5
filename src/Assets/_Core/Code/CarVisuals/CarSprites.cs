// The game's car sprite settings: how animation speed is taken from the car and clamped.
namespace Assets.Code.Cars.assets {
  public static class CarSprites {
    public enum AnimatorSpeedType : byte { LeftWheelRotation, BodyVelocityX }
    public enum AnimatorClampType : byte { NonClamped, ClampedToZero, Mirrored }
  }
}
