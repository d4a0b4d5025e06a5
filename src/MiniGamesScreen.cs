// The game's mini games screen (the prefab that MiniGamesData names).
using Assets.Code.Screens;

namespace Assets.Code.MiniGames {
  public class MiniGamesScreen : ScreenBehaviour { }
}
