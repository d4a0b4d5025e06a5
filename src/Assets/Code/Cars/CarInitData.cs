/*
 * Carries the speed boost that BaseCar.init multiplies into max speed.
 */
namespace Assets.Code.Utils {
  public struct CarInitData {
    public readonly float boost;

    public CarInitData(float boost) {
      this.boost = boost;
    }
  }
}
