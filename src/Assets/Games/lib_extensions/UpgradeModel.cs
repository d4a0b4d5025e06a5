/*
 * Exposes an upgradable's current level as a reactive value derived from a level index stored in
 * player preferences, and advances that index on upgrade.
 */
using System;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Logger;
using com.tinylabproductions.TLPLib.Reactive;
using static com.tinylabproductions.TLPLib.Extensions.IListExts;

namespace Code.Blocks {
  public class UpgradeModel<Data, DataWithPrice>
  where Data : UpgradeDataWithVisual
  where DataWithPrice : LevelData<Data> {
    public readonly IUpgradable<Data, DataWithPrice> upgradable;

    // 0th element is initial value
    public readonly IRxVal<UpgradableLevel<Data>> currentLevel;
    /// <summary>
    /// Stored level index; its default of 0 means no upgrade bought yet.
    /// </summary>
    readonly PrefVal<ushort> pref;

    public static UpgradeModel<Data, DataWithPrice> a(
      IUpgradable<Data, DataWithPrice> upgradable
    ) => new UpgradeModel<Data, DataWithPrice>(
      upgradable,
      PrefVal.player.custom(
        $"upgradable-{upgradable.preferencesKey}", default(ushort),
        SerializedRW.uShort
      )
    );

    UpgradeModel(
      IUpgradable<Data, DataWithPrice> upgradable, PrefVal<ushort> pref
    ) {
      this.upgradable = upgradable;
      this.pref = pref;
      // Index 0 yields initialValue, and index n yields the data of levels[n-1], clamped to the
      // last level. The price comes from the entry at index n, the cost of the next upgrade.
      // Example with 3 levels: index 2 gives levels[1].data and levels[2].price.
      currentLevel = this.pref.map(
        (ushort upgradeLevelIndex) => {
          var priceOption = upgradable.levels.get(upgradeLevelIndex).map(
            dwp => dwp.price
          );
          var data =
            upgradeLevelIndex == 0
              ? upgradable.initialValue
              : upgradable.levels[
                  Math.Min(
                    upgradable.levels.Count - 1, upgradeLevelIndex - 1
                  )
                ].data
            ;

          return new UpgradableLevel<Data>(upgradeLevelIndex, data, priceOption);
        }
      );
    }

    /// <summary>
    /// The new model shares this one's stored index, so both read and change the same level.
    /// </summary>
    public UpgradeModel<T0, T1> toGeneric<T0, T1>(
      IUpgradable<T0, T1> upgradable
    ) where T0 : UpgradeDataWithVisual
    where T1 : LevelData<T0> => new UpgradeModel<T0, T1>(upgradable, pref);

    public void upgrade() {
      // The index can reach at most levels.Count, one past the last price entry; further calls
      // only log an error.
      if (currentLevel.value.levelIndex < upgradable.levels.Count)
        pref.value = (ushort)(pref.value + 1);
      else Log.d.error(
        $"Trying to upgrade to level number {currentLevel.value.levelIndex + 1} " +
        $"but only {upgradable.levels.Count} upgrades are available. Ignoring"
      );
    }
  }
  /// <summary>
  /// Lets callers write UpgradeModel.a(x) with the type arguments inferred.
  /// </summary>
  public static class UpgradeModel {
    public static UpgradeModel<D, P> a<D, P>(IUpgradable<D, P> upgradable)
    where D : UpgradeDataWithVisual where P : LevelData<D> => UpgradeModel<D, P>.a(upgradable);
  }
}
