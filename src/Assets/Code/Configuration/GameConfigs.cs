/*
 * Declares a config contract exposing optional mini-game settings, plus an empty common game
 * config class.
 */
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
