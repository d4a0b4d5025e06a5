/*
 * Maps each button placement setting to where a mini games entry appears: as the small start
 * screen button, as the large start screen button, and on the world select screen.
 */
namespace Assets.Code.MiniGames {
  public static class MiniGamesCfgExts {
    public static bool showStartScreenSmallButton(this MiniGamesCfg.MiniGamesButtonType miniGamesButtonType) =>
        miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenSmall
        || miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenSmallAndWorldSelect;

    public static bool showStartScreenLargeButton(this MiniGamesCfg.MiniGamesButtonType miniGamesButtonType) =>
        miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenLarge
        || miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenLargeAndWorldSelect;

    /// <summary>
    /// Both combined values make this true along with one start screen method; for example,
    /// StartScreenLargeAndWorldSelect also makes showStartScreenLargeButton true. Any value not
    /// listed in a method returns false from it.
    /// </summary>
    public static bool showInWorldSelect(this MiniGamesCfg.MiniGamesButtonType miniGamesButtonType) {
      return
          miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenSmallAndWorldSelect
          || miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenLargeAndWorldSelect
          || miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.WorldSelectOnly;
    }
  }
}
