/*
 * Declares a mini-games screen behaviour with no members of its own.
 */
using Assets.Code.Screens;

namespace Assets.Code.MiniGames {
  public class MiniGamesScreen : ScreenBehaviour { }
}
