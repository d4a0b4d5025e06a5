// The game's mini games config: where the mini games button is shown.
namespace Assets.Code.MiniGames {
  public class MiniGamesCfg {
    public enum MiniGamesButtonType {
      StartScreenSmall, StartScreenLarge, StartScreenSmallAndWorldSelect, StartScreenLargeAndWorldSelect, WorldSelectOnly
    }
  }
}
