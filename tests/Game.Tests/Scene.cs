// Test helpers: a fresh stand-in scene, objects with components, and serialized fields set as the inspector does.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in's scene is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
  public static class Scene {
    public static void reset() => Host.reset();

    public static T add<T>(string name = null, Transform parent = null) where T : Component {
      var go = new GameObject(name ?? typeof(T).Name);
      if (parent) go.transform.SetParent(parent, false);
      return go.AddComponent<T>();
    }

    public static T prefab<T>(string name = null) where T : Component =>
      Host.prefab(name ?? typeof(T).Name).AddComponent<T>();

    public static T set<T>(this T obj, string field, object value) {
      field_(obj.GetType(), field).SetValue(obj, value);
      return obj;
    }

    public static A get<A>(this object obj, string field) => (A) field_(obj.GetType(), field).GetValue(obj);

    static FieldInfo field_(Type t, string name) {
      for (; t != null; t = t.BaseType) {
        var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        if (f != null) return f;
      }
      throw new ArgumentException($"no field {name}");
    }
  }
}
