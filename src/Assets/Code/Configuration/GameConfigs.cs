// The game's config kinds: what a game-specific config offers, and the config common to all games.
using Assets.Code.MiniGames;
using com.tinylabproductions.TLPLib.Functional;

namespace Assets.Code.Configuration {
  public interface IGameSpecificConfig {
    Option<MiniGamesCfg> miniGames { get; }
  }
}

namespace Assets.Code.Configuration.ConfigClasses {
  public class GameConfigCommon { }
}
