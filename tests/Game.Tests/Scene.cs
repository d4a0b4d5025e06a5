// Test helpers: a fresh stand-in scene and objects with components (fields are set with the example's DemoScene.set/get).
using Assets.modules.code_events.Events;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// The stand-in's scene is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
  public static class Scene {
    public static void reset() => Host.reset();

    /// <summary>
    /// The name defaults to the type name. The parent is set without keeping world position, so the
    /// local transform stays at its defaults.
    /// </summary>
    public static T add<T>(string name = null, Transform parent = null) where T : Component {
      var go = new GameObject(name ?? typeof(T).Name);
      if (parent) go.transform.SetParent(parent, false);
      return go.AddComponent<T>();
    }

    public static T prefab<T>(string name = null) where T : Component =>
      Host.prefab(name ?? typeof(T).Name).AddComponent<T>();

    // An event of the game's general kind whose UnityEvent runs a.
    public static CodeEvent ev(UnityAction a) {
      var e = add<UnityEventCodeEvent>();
      // The listener goes on the component's private `_event`, the UnityEvent the code event runs.
      e.get<UnityEvent>("_event").AddListener(a);
      return e;
    }
  }
}
