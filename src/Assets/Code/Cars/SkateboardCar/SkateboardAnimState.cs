// The game's skateboard animation states; the grounded ones come first (up to RailGrind).
namespace Assets.Code.Cars {
  public enum SkateboardAnimState : byte { Riding, Jumping, RailGrind, Falling, KnockedDown }
}
