// Replacement for TLPLib's ScreenPosition (a point in screen pixels), written from its callers.
using UnityEngine;

namespace com.tinylabproductions.TLPLib.Data {
  public struct ScreenPosition {
    public readonly Vector2 value;
    public ScreenPosition(Vector2 value) { this.value = value; }
    public override string ToString() => $"ScreenPosition({value})";
  }
}
