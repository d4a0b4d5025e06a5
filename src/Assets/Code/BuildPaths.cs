/*
 * Holds one shared path constant, the asset folder Assets/Generated/Resources.
 */
using com.tinylabproductions.TLPLib.Filesystem;

namespace Assets.Code {
  public static class BuildPaths {
    public static readonly PathStr GENERATED_RESOURCES_DIR = new PathStr("Assets/Generated/Resources");
  }
}
