/*
 * Lists the screen kinds used as the type key for screens.
 */
namespace Assets.Code.Screens.enums {
  public enum ScreensEnum { Start, LevelSelect, Play, LevelFinished, BuyCoins, NoAds }
}
