// The game's marker for cars that depend on the level number.
namespace Assets.Code.level {
  public interface ICarUsingLevelNumber {}
}
