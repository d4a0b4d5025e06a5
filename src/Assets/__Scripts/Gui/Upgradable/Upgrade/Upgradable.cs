/*
 * Rewraps an upgradable as one over base data type D, rebuilding each level as a plain
 * LevelData<D>; the example argument only fixes D for type inference.
 */
using System.Collections.Immutable;
using System.Linq;

public static class Upgradable {
  public static IUpgradable<D, LevelData<D>> upcast<Data, DataWithPrice, D>(
    this IUpgradable<Data, DataWithPrice> upg, D exampleForTypeInference
  ) where Data: D where DataWithPrice: LevelData<Data> {
    return new Upgradable<D, LevelData<D>>(
      upg.title, upg.description, upg.preferencesKey,
      upg.initialValue,
      upg.levels.Select(ld => new LevelData<D>(ld.data, ld.price)).ToImmutableList()
    );
  }
}
