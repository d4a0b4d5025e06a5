/*
 * Holds the coin count twice: as a persisted preference value and as a reactive view value that
 * starts equal to it. Setting coins updates both and saves, while the separate setters let the
 * shown count differ from the saved one.
 */
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Reactive;

namespace Assets.Code.Models {
  public class GameCoinsModel {
    readonly PrefVal<int> saved;
    readonly IRxRef<int> view;

    public GameCoinsModel(int startingCoins = 0) {
      saved = PrefVal.player.integer("coins", startingCoins);
      view = RxRef.a(saved.value);
    }

    public IRxVal<int> savedCoinsRx => saved;
    public IRxVal<int> viewCoinsRx => view;

    public int savedCoins {
      get => saved.value;
      set => saved.value = value;
    }

    public int viewCoins {
      get => view.value;
      set => view.value = value;
    }

    public int coins {
      get => savedCoins;
      set {
        savedCoins = value;
        viewCoins = value;
        saveOnDisk();
      }
    }

    public void saveOnDisk() => saved.save();
  }
}
