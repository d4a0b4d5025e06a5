// The game's per-run car settings handed to BaseCar.init: the speed boost (1 = none).
namespace Assets.Code.Utils {
  public struct CarInitData {
    public readonly float boost;

    public CarInitData(float boost) {
      this.boost = boost;
    }
  }
}
