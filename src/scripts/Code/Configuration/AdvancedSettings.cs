/*
 * Holds fuel settings built by the static parser, which reads max_fuel, fuel_wait_seconds and
 * free_refills from a config into this immutable object; ToString lists all three values.
 */
using com.tinylabproductions.TLPLib.Configuration;
using com.tinylabproductions.TLPLib.Data;

namespace Assets.Code.Configuration {
  public class AdvancedSettings {
    public readonly int maxFuel;
    public readonly Duration fuelWait;
    public readonly bool freeRefills;

    public AdvancedSettings(int maxFuel, Duration fuelWait, bool freeRefills) {
      this.maxFuel = maxFuel;
      this.fuelWait = fuelWait;
      this.freeRefills = freeRefills;
    }

    public static readonly Config.Parser<AdvancedSettings> parser =
      Config.configParser.map((_, cfg) => new AdvancedSettings(
        cfg.get("max_fuel", Config.intParser),
        cfg.get("fuel_wait_seconds", Config.intParser).seconds(),
        cfg.get("free_refills", Config.boolParser)
      ));

    public override string ToString() =>
      $"{nameof(AdvancedSettings)}[maxFuel: {maxFuel}, fuelWait: {fuelWait}, freeRefills: {freeRefills}]";
  }
}
