// Stand-in for Unity's UnityEngine.Object and ScriptableObject: lifetime, fake null, Destroy, Instantiate (clone + re-point).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace UnityEngine {
  [Flags] public enum HideFlags { HideAndDontSave = 61 }

  public class Object {
    static int nextId;
    readonly int id = ++nextId;
    internal bool destroyed;
    public virtual string name { get; set; }
    public HideFlags hideFlags { get; set; }

    public int GetInstanceID() => id;
    public override int GetHashCode() => id;
    public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
    public override string ToString() => $"{name} ({GetType().FullName})";

    public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
    public static bool operator ==(Object a, Object b) {
      bool an = !a, bn = !b;
      return an || bn ? an && bn : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);

    internal virtual void destroyNow() => destroyed = true;

    public static void Destroy(Object obj, float t = 0f) {
      if (!obj) return;
      Loop.scheduleDestroy(obj, Time.time + Math.Max(0f, t));
    }
    /// <summary>
    /// Does nothing in this stub, whereas Unity keeps the target alive when a new scene loads.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) { }

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object =>
      Loop.gameObjects.ToArray().Where(g => g && g.activeInHierarchy)
        .SelectMany(g => g.components.OfType<T>()).Where(c => c).ToArray();

    public static T Instantiate<T>(T original) where T : Object => (T) Cloner.instantiate(original, null, false, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
    public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
      (T) Cloner.instantiate(original, parent, instantiateInWorldSpace, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
      (T) Cloner.instantiate(original, null, false, (position, rotation));
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
      (T) Cloner.instantiate(original, parent, false, (position, rotation));
  }

  public class ScriptableObject : Object {
    public static T CreateInstance<T>() where T : ScriptableObject => (T) CreateInstance(typeof(T));
    public static ScriptableObject CreateInstance(Type t) {
      var so = (ScriptableObject) Activator.CreateInstance(t, true);
      so.name = "";
      Cloner.fillNulls(so);
      so.awaken();
      return so;
    }
    internal void awaken() { Messages.call(this, "Awake"); Messages.call(this, "OnEnable"); }
    internal override void destroyNow() {
      if (destroyed) return;
      Messages.call(this, "OnDisable");
      Messages.call(this, "OnDestroy");
      base.destroyNow();
    }
  }

  // Finds lifecycle and SendMessage methods by name at any visibility, walking base classes.
  static class Messages {
    static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static MethodInfo find(Type t, string name, int args) {
      if (cache.TryGetValue((t, name, args), out var m)) return m;
      for (var c = t; c != null && m == null; c = c.BaseType)
        m = c.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethod);
      return cache[(t, name, args)] = m;
    }

    public static object call(object target, string name) {
      var m = find(target.GetType(), name, 0);
      return m == null ? null : invoke(target, m, Array.Empty<object>());
    }
    public static object invoke(object target, MethodInfo m, object[] args) {
      try { return m.Invoke(target, args); }
      catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
      catch (ArgumentException e) { Debug.LogError($"{m.DeclaringType.Name}.{m.Name}: {e.Message}"); return null; }
    }
  }

  // Instantiate as Unity does: clone the hierarchy, copy serialized fields, re-point inner references, then Awake/OnEnable.
  static class Cloner {
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Assembly engine = typeof(Object).Assembly;

    public static Object instantiate(Object original, Transform parent, bool worldStays, (Vector3, Quaternion)? at) {
      if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
      var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
      if (original is ScriptableObject so) {
        var c = (ScriptableObject) Activator.CreateInstance(so.GetType(), true);
        map[so] = c;
        copyFields(so, c, map);
        fillNulls(c);
        c.name = so.name + "(Clone)";
        c.awaken();
        return c;
      }
      if (!(original is GameObject || original is Component)) {
        var ctor = original.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { original.GetType() }, null);
        Object o;
        if (ctor != null) o = (Object) ctor.Invoke(new object[] { original });
        else { o = (Object) newInstance(original.GetType()); map[original] = o; copyFields(original, o, map); }
        o.name = original.name + "(Clone)";
        return o;
      }
      var srcGo = original as GameObject ?? ((Component) original).gameObject;
      var src = srcGo.transform;
      var go = cloneTree(srcGo, map);
      foreach (var kv in map.ToArray())
        if (kv.Key is Component oc) { copyFields(oc, (Component) kv.Value, map); fillNulls(kv.Value); }
      go.name = srcGo.name + "(Clone)";
      var t = go.transform;
      if (at.HasValue) {
        t.setParentRaw(parent);
        t.position = at.Value.Item1;
        t.rotation = at.Value.Item2;
      }
      else if (parent != null && worldStays) {
        t.setParentRaw(parent);
        t.position = src.position;
        t.rotation = src.rotation;
      }
      else if (parent != null) t.setParentRaw(parent);
      else {
        t.localPosition = src.position;
        t.localRotation = src.rotation;
      }
      go.activateTree();
      return map[original] as Object;
    }

    static GameObject cloneTree(GameObject src, Dictionary<object, object> map) {
      var go = new GameObject(src.name, src.transform.GetType(), false);
      go.tag = src.tag;
      go.layer = src.layer;
      go.activeSelfRaw = src.activeSelf;
      go.transform.localPosition = src.transform.localPosition;
      go.transform.localRotation = src.transform.localRotation;
      go.transform.localScale = src.transform.localScale;
      map[src] = go;
      map[src.transform] = go.transform;
      foreach (var c in src.components) {
        if (c is Transform || !c) continue;
        var cc = (Component) Activator.CreateInstance(c.GetType(), true);
        go.attach(cc);
        if (c is Behaviour b) ((Behaviour) cc).enabledRaw = b.enabledRaw;
        map[c] = cc;
      }
      foreach (var child in src.transform.children.ToArray()) {
        var cg = cloneTree(child.gameObject, map);
        cg.transform.setParentRaw(go.transform);
      }
      return go;
    }

    static void copyFields(object src, object dst, Dictionary<object, object> map) {
      for (var t = src.GetType(); t != null && t.Assembly != engine || isEngineData(t); t = t.BaseType) {
        bool all = t.Assembly == engine;
        foreach (var f in t.GetFields(Flags)) {
          if (f.IsLiteral || f.IsInitOnly && !all) continue;
          if (!all && !isSerialized(f)) continue;
          if (copy(f.GetValue(src), map, all, out var v)) f.SetValue(dst, v);
        }
      }
    }
    // Unity's serializer never leaves serialized strings, arrays, lists or [Serializable] classes null.
    internal static void fillNulls(object o, int depth = 0) {
      if (depth > 7) return;
      for (var t = o.GetType(); t != null && t.Assembly != engine && t.Assembly != typeof(object).Assembly; t = t.BaseType)
        foreach (var f in t.GetFields(Flags)) {
          if (f.IsLiteral || f.IsInitOnly || !isSerialized(f)) continue;
          var v = f.GetValue(o);
          if (v == null) { if ((v = fresh(f.FieldType, depth)) != null) f.SetValue(o, v); }
          else if (v is IList l) {
            for (int i = 0; i < l.Count; i++)
              if (l[i] == null) { var e = fresh(f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0], depth); if (e != null) l[i] = e; }
              else if (fillable(l[i].GetType())) fillNulls(l[i], depth + 1);
          }
          else if (fillable(v.GetType())) { fillNulls(v, depth + 1); if (v.GetType().IsValueType) f.SetValue(o, v); }
        }
    }
    static bool fillable(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.Assembly != engine;
    static object fresh(Type t, int depth) {
      if (t == typeof(string)) return "";
      if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
      if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsValueType) return null;
      var n = newInstance(t);
      if (fillable(t)) fillNulls(n, depth + 1);
      return n;
    }

    static readonly Type[] engineBases =
      { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(GameObject), typeof(Transform) };
    static bool isEngineData(Type t) => t != null && t.Assembly == engine && Array.IndexOf(engineBases, t) < 0;

    static bool isSerialized(FieldInfo f) =>
      !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && serializable(f.FieldType);

    static bool serializable(Type t) {
      if (typeof(Delegate).IsAssignableFrom(t)) return false;
      if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == engine && !t.IsInterface) return true;
      if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && serializable(t.GetElementType());
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return serializable(t.GetGenericArguments()[0]);
      if (t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System")) return false;
      return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false);
    }

    static bool copy(object v, Dictionary<object, object> map, bool lenient, out object result) {
      result = v;
      if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return true;
      if (v is Object o) { result = map.TryGetValue(o, out var m) ? m : o; return true; }
      if (!v.GetType().IsValueType && map.TryGetValue(v, out var seen)) { result = seen; return true; }
      if (v is Array a) {
        var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
        for (int i = 0; i < a.Length; i++)
          if (copy(a.GetValue(i), map, lenient, out var e)) na.SetValue(e, i);
        result = na;
        return true;
      }
      var type = v.GetType();
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
        var nl = (IList) Activator.CreateInstance(type);
        foreach (var e in (IList) v) nl.Add(copy(e, map, lenient, out var ce) ? ce : e);
        result = nl;
        return true;
      }
      if (type.Assembly == engine && type.IsValueType) return true;
      if (!serializable(type)) return lenient;
      var n = type.IsValueType ? RuntimeHelpers.GetUninitializedObject(type) : newInstance(type);
      map[v] = n;
      copyFields(v, n, map);
      result = n;
      return true;
    }
    static object newInstance(Type t) =>
      t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
        ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
  }
}
