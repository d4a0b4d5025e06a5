// Replacement for TLPLib's SceneName (a Unity scene's name), written from its callers.
using System;

namespace com.tinylabproductions.TLPLib.Data.scenes {
  [Serializable]
  public struct SceneName : IEquatable<SceneName> {
    public readonly string name;
    public SceneName(string name) { this.name = name; }
    public bool Equals(SceneName o) => name == o.name;
    public override bool Equals(object obj) => obj is SceneName s && Equals(s);
    public override int GetHashCode() => name?.GetHashCode() ?? 0;
    public override string ToString() => $"Scene({name})";
  }
}
