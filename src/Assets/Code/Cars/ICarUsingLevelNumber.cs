/*
 * Declares an empty marker interface, exposed by cars through asCarUsingLevelNumber.
 */
namespace Assets.Code.level {
  public interface ICarUsingLevelNumber {}
}
