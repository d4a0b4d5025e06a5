// Replacement for TLPLib's utilities (MathUtils, OnObjectValidate), written from their callers.
using com.tinylabproductions.TLPLib.Data;

namespace com.tinylabproductions.TLPLib.Utilities {
  public static class MathUtils {
    public static float remap01(float value, FRange range) => (value - range.from) / (range.to - range.from);
  }

  public interface OnObjectValidate {
  }
}
