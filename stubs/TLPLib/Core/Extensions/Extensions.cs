// Replacement for TLPLib's extension methods (collections, Option, Unity objects, colors, vectors), written from their callers.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.tinylabproductions.TLPLib.Collection;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace com.tinylabproductions.TLPLib.Extensions {
  public static class IEnumerableExts {
    public static IEnumerable<B> collect<A, B>(this IEnumerable<A> e, Func<A, Option<B>> f) {
      foreach (var a in e) { var b = f(a); if (b.isSome) yield return b.__unsafeGetValue; }
    }

    public static IEnumerable<B> collect<A, B>(this IEnumerable<A> e, Func<A, int, Option<B>> f) {
      var idx = 0;
      foreach (var a in e) { var b = f(a, idx++); if (b.isSome) yield return b.__unsafeGetValue; }
    }

    public static Option<B> collectFirst<A, B>(this IEnumerable<A> e, Func<A, Option<B>> f) {
      foreach (var a in e) { var b = f(a); if (b.isSome) return b; }
      return Option<B>.None;
    }

    public static Option<A> find<A>(this IEnumerable<A> e, Func<A, bool> p) {
      foreach (var a in e) if (p(a)) return F.some(a);
      return Option<A>.None;
    }

    public static Option<A> headOption<A>(this IEnumerable<A> e) {
      foreach (var a in e) return F.some(a);
      return Option<A>.None;
    }

    public static bool isEmpty<A>(this IEnumerable<A> e) => !e.Any();
    public static bool nonEmpty<A>(this IEnumerable<A> e) => e.Any();

    // Up to `count` distinct elements, chosen uniformly (partial Fisher-Yates shuffle).
    public static IEnumerable<A> takeRandomly<A>(this IEnumerable<A> e, int count, ref Rng rng) {
      var arr = e.ToArray();
      var n = Math.Min(count, arr.Length);
      for (var i = 0; i < n; i++) {
        var j = rng.nextIntInRange(i, arr.Length);
        (arr[i], arr[j]) = (arr[j], arr[i]);
      }
      return arr.Take(n).ToArray();
    }
  }

  public static class ArrayExts {
    public static B[] map<A, B>(this A[] arr, Func<A, B> f) {
      var res = new B[arr.Length];
      for (var i = 0; i < arr.Length; i++) res[i] = f(arr[i]);
      return res;
    }

    public static Option<A> random<A>(this IList<A> list) =>
      list.Count == 0 ? Option<A>.None : F.some(list[UnityEngine.Random.Range(0, list.Count)]);

    public static A random<A>(this NonEmpty<ImmutableArray<A>> ne, ref Rng rng) => ne.a[rng.nextIntInRange(0, ne.a.Length)];
  }

  public static class IListExts {
    public static Option<A> get<A>(this IList<A> list, int index) =>
      index >= 0 && index < list.Count ? F.some(list[index]) : Option<A>.None;
  }

  public static class IDictionaryExts {
    public static Option<V> get<K, V>(this IDictionary<K, V> dict, K key) =>
      dict.TryGetValue(key, out var v) ? F.some(v) : Option<V>.None;

    public static V getOrUpdate<K, V>(this IDictionary<K, V> dict, K key, Func<V> create) {
      if (dict.TryGetValue(key, out var v)) return v;
      return dict[key] = create();
    }

    public static void addAll<K, V>(this IDictionary<K, V> dict, IEnumerable<KeyValuePair<K, V>> pairs) {
      foreach (var kv in pairs) dict.Add(kv.Key, kv.Value);
    }
  }

  public static class OptionExts {
    public static Option<A> flatten<A>(this Option<Option<A>> opt) => opt.isSome ? opt.__unsafeGetValue : Option<A>.None;
  }

  public static class AnyExts {
    public static void forSideEffects<A>(this A a) { }

    public static B optInvoke<A, B>(this A a, Func<A, B> f) where A : Object where B : class => a ? f(a) : null;
  }

  public static class StringExts {
    public static bool isEmpty(this string s) => s.Length == 0;
  }

  public static class ByteArrayExts {
    public static ulong guidAsULong(this byte[] guid) => BitConverter.ToUInt64(guid, 0) ^ BitConverter.ToUInt64(guid, 8);
  }

  public static class GameObjectExts {
    public static A EnsureComponent<A>(this GameObject go) where A : Component {
      var c = go.GetComponent<A>();
      return c ? c : go.AddComponent<A>();
    }

    public static Option<A> GetComponentSafe<A>(this GameObject go) where A : Component => F.opt(go.GetComponent<A>());

    public static A getComponentInChildren<A>(this GameObject go) where A : Component => go.GetComponentInChildren<A>(true);
  }

  public static class ObjectExts {
    public static A clone<A>(this A obj, Vector3? position = null, Quaternion? rotation = null, Transform parent = null)
      where A : Object {
      var c = parent ? Object.Instantiate(obj, parent, false) : Object.Instantiate(obj);
      if (position.HasValue || rotation.HasValue) {
        var t = c is GameObject go ? go.transform : c is Component comp ? comp.transform : null;
        if (t) {
          if (position.HasValue) t.position = position.Value;
          if (rotation.HasValue) t.rotation = rotation.Value;
        }
      }
      return c;
    }
  }

  public static class ColorExts {
    public static Color withAlpha(this Color c, float alpha) => new Color(c.r, c.g, c.b, alpha);
  }

  public static class VectorExts {
    public static Vector3 withX(this Vector3 v, float x) => new Vector3(x, v.y, v.z);
    public static Vector3 withY(this Vector3 v, float y) => new Vector3(v.x, y, v.z);
    public static Vector3 with3(
      this Vector3 v, Option<float> x = default, Option<float> y = default, Option<float> z = default
    ) => new Vector3(x.getOrElse(v.x), y.getOrElse(v.y), z.getOrElse(v.z));
  }

  public static class ParticleSystemExts {
    public static void setEmissionEnabled(this ParticleSystem ps, bool enabled) {
      var emission = ps.emission;
      emission.enabled = enabled;
    }
  }

  public static class PointerEventDataExts {
    // Screen-space overlay canvas: the screen point taken into the rectangle's local space.
    public static Vector2 screenPointToLocalPointInRectangle(this PointerEventData data, RectTransform rt) =>
      rt.InverseTransformPoint(data.position);
  }
}
