/*
 * Holds fixed paths, relative to the project, to the current game asset, the loading screen and
 * game icon textures, and the loader style asset, as shared read-only PathStr values.
 */
using com.tinylabproductions.TLPLib.Filesystem;

namespace Assets.Code.BuildTools {
  public static class GameBuildPaths {
    public static readonly PathStr CURRENT_GAME_ASSET_PATH =
      new PathStr("Assets/Prefabs/Game Data/current game.asset");

    public static readonly PathStr LOADING_SCREEN_PATH =
      new PathStr("Assets/Textures/Loading/loading.png");

    public static readonly PathStr GAME_ICON_PATH =
      new PathStr("Assets/Textures/UI/Game Icon/icon.png");

    public static readonly PathStr LOADER_STYLE_PATH =
      new PathStr("Assets/Prefabs/Game Data/Loader Style/LoaderStyle.asset");
  }
}
