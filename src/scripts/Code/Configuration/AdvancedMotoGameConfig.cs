/*
 * Game-specific configuration that wraps AdvancedSettings. Its parser runs AdvancedSettings.parser
 * and wraps the result, ignoring the config path. miniGames is always None. version and subversion
 * are constants on the type.
 */
using com.tinylabproductions.TLPGame.Configuration;
using com.tinylabproductions.TLPLib.Configuration;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPGame.Init;
using Assets.Code.MiniGames;

namespace Assets.Code.Configuration {
  public class AdvancedMotoGameConfig : IImmediateConfig, IGameSpecificConfig {
    public const uint version = 2;
    public static readonly CfgSubVer subversion = new CfgSubVer(1);

    public readonly AdvancedSettings advancedSettings;

    
    public Option<MiniGamesCfg> miniGames => Option<MiniGamesCfg>.None;
    

    public AdvancedMotoGameConfig(
      AdvancedSettings advancedSettings) {
      this.advancedSettings = advancedSettings;
    }

    public static readonly Config.Parser<AdvancedMotoGameConfig> parser =
      ConfigExts.map(
        AdvancedSettings.parser,
        (ConfigPath _, AdvancedSettings s) => 
          new AdvancedMotoGameConfig(s)
      );

    public override string ToString() {
      return "AdvancedMotoGameConfig[" +
        "advancedSettings: " + advancedSettings +
        "]";
    }
  }
}
