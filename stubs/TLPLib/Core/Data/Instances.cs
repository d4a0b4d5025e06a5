// Replacement for TLPLib's TagPrefab<A> (an asset holding a prefab) and ActiveInstanceTracker<A>, written from their callers.
using System.Collections.Generic;
using UnityEngine;

namespace com.tinylabproductions.TLPLib.Data {
  public abstract class TagPrefab<A> : ScriptableObject where A : Object {
    [SerializeField] A _prefab;
    public A prefab => _prefab;
  }

  public sealed class ActiveInstanceTracker<A> {
    readonly HashSet<A> _active = new HashSet<A>();
    public IReadOnlyCollection<A> active => _active;
    public void onEnable(A a) => _active.Add(a);
    public void onDisable(A a) => _active.Remove(a);
  }
}
