// The game's car select screen (the prefab a world names).
namespace Assets.Code.Screens.Forwarded {
  public class CarSelectScreenNormal : ScreenBehaviour { }
}
