/*
 * Provides a screen that reuses the item-unlock screen behaviour under the NoAds screen id and
 * exposes no coins view.
 */
namespace Assets.Code.Screens {
  using com.tinylabproductions.TLPLib.Functional;
  using enums;
  using Unlock;

  public class NoAdsScreen : ItemUnlockScreen {
    public class Init : ItemUnlockScreen.Init {
      public override Option<IScreenWithCoinsView> asScreenWithCoinsView {
        get { return F.none_; }
      }

      public Init(NoAdsScreen backing) : base(backing, ScreensEnum.NoAds) { }
    }
  }
}
