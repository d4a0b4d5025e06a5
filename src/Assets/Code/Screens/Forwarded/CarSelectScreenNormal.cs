/*
 * Declares an empty screen component deriving from ScreenBehaviour, with no members.
 */
namespace Assets.Code.Screens.Forwarded {
  public class CarSelectScreenNormal : ScreenBehaviour { }
}
