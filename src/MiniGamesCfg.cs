/*
 * Enumerates where a mini-games button appears: start screen, world select, or both.
 */
namespace Assets.Code.MiniGames {
  public class MiniGamesCfg {
    public enum MiniGamesButtonType {
      StartScreenSmall, StartScreenLarge, StartScreenSmallAndWorldSelect, StartScreenLargeAndWorldSelect, WorldSelectOnly
    }
  }
}
