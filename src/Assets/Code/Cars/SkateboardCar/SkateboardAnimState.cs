/*
 * Names five animation states in a byte-sized enum.
 */
namespace Assets.Code.Cars {
  public enum SkateboardAnimState : byte { Riding, Jumping, RailGrind, Falling, KnockedDown }
}
