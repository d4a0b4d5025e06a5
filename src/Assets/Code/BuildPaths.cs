// The game's build paths: the folder of the generated resources (car parts, world car groups).
using com.tinylabproductions.TLPLib.Filesystem;

namespace Assets.Code {
  public static class BuildPaths {
    public static readonly PathStr GENERATED_RESOURCES_DIR = new PathStr("Assets/Generated/Resources");
  }
}
