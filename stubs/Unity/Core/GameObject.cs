// Stand-in for Unity's GameObject, Component, Behaviour, MonoBehaviour: components, active state, lifecycle messages, SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine {
  /// <summary>
  /// Only RequireReceiver exists here; Unity also has DontRequireReceiver, which skips the
  /// missing-receiver error.
  /// </summary>
  public enum SendMessageOptions { RequireReceiver }

  public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal bool activeSelfRaw = true, asset;
    public Transform transform { get; private set; }
    public GameObject gameObject => this;
    /// <summary>
    /// Any string is accepted as a tag and any int as a layer here; Unity throws for an undefined
    /// tag and rejects layers outside 0 to 31.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }

    public GameObject(string name) : this(name, typeof(Transform), true) { }
    public GameObject(string name, params Type[] components)
      : this(name, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform), true) {
      foreach (var c in components) if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
    }
    internal GameObject(string name, Type transformType, bool _) {
      this.name = name;
      transform = (Transform) Activator.CreateInstance(transformType, true);
      attach(transform);
      Loop.gameObjects.Add(this);
    }

    public bool activeSelf => activeSelfRaw;
    public bool activeInHierarchy => activeSelfRaw && !destroyed && !asset && (transform.parentRaw == null || transform.parentRaw.gameObject.activeInHierarchy);
    public void SetActive(bool value) {
      // On a destroyed object this silently does nothing here, whereas Unity throws
      // MissingReferenceException.
      if (value == activeSelfRaw || destroyed) return;
      var was = activeInHierarchy;
      activeSelfRaw = value;
      if (was != activeInHierarchy) { if (value) activateTree(); else deactivateTree(); }
    }
    public bool CompareTag(string tag) => this.tag == tag;

    internal void attach(Component c) {
      c.go = this;
      components.Add(c);
      if (c is MonoBehaviour mb) Loop.behaviours.Add(mb);
      c.attached();
    }

    internal void activateTree() {
      if (!activeInHierarchy) return;
      foreach (var c in components.ToArray()) if (c is MonoBehaviour mb && mb && activeInHierarchy) mb.activate();
      foreach (var ch in transform.children.ToArray()) if (activeInHierarchy) ch.gameObject.activateTree();
    }
    internal void deactivateTree() {
      foreach (var c in components.ToArray()) if (c is MonoBehaviour mb && mb) mb.deactivate(true);
      foreach (var ch in transform.children.ToArray()) if (ch.gameObject.activeSelfRaw) ch.gameObject.deactivateTree();
    }

    internal override void destroyNow() {
      if (destroyed) return;
      if (activeInHierarchy) deactivateTree();
      destroyTree();
      transform.setParentRaw(null);
    }
    void destroyTree() {
      foreach (var c in components.ToArray()) c.destroyComponent();
      foreach (var ch in transform.children.ToArray()) ch.gameObject.destroyTree();
      destroyed = true;
    }

    public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));
    public Component AddComponent(Type type) {
      foreach (var a in type.GetCustomAttributes(typeof(RequireComponent), true))
        foreach (var req in ((RequireComponent) a).types)
          if (!req.IsAbstract && !typeof(Transform).IsAssignableFrom(req) && GetComponent(req) == null)
            AddComponent(req);
      var c = (Component) Activator.CreateInstance(type, true);
      Cloner.fillNulls(c);
      attach(c);
      if (c is MonoBehaviour mb && activeInHierarchy) mb.activate();
      return c;
    }

    IEnumerable<Component> alive => components.Where(c => c);
    public T GetComponent<T>() => alive.OfType<T>().FirstOrDefault();
    public Component GetComponent(Type type) => alive.FirstOrDefault(type.IsInstanceOfType);

    IEnumerable<GameObject> descendants(bool includeInactive) {
      if (!includeInactive && !activeInHierarchy) yield break;
      yield return this;
      foreach (var ch in transform.children.ToArray())
        foreach (var g in ch.gameObject.descendants(includeInactive)) yield return g;
    }
    IEnumerable<GameObject> ancestors(bool includeInactive) {
      for (var t = transform; t != null; t = t.parentRaw)
        if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
    }
    public T GetComponentInChildren<T>(bool includeInactive = false) =>
      descendants(includeInactive).SelectMany(g => g.alive.OfType<T>()).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
      descendants(includeInactive).SelectMany(g => g.alive.OfType<T>()).ToArray();
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) {
      results.Clear();
      results.AddRange(GetComponentsInChildren<T>(includeInactive));
    }
    public T GetComponentInParent<T>(bool includeInactive = false) =>
      ancestors(includeInactive).SelectMany(g => g.alive.OfType<T>()).FirstOrDefault();

    public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
    public void SendMessage(string methodName, object value, SendMessageOptions options) {
      if (!activeInHierarchy) return;
      var received = false;
      foreach (var c in components.ToArray()) {
        if (!(c is MonoBehaviour) || !c) continue;
        var m1 = Messages.find(c.GetType(), methodName, 1);
        var m0 = Messages.find(c.GetType(), methodName, 0);
        if (m1 != null && (value != null || m0 == null)) Messages.invoke(c, m1, new[] { value });
        else if (m0 != null) Messages.invoke(c, m0, Array.Empty<object>());
        else continue;
        received = true;
      }
      if (!received && options == SendMessageOptions.RequireReceiver)
        Debug.LogError($"SendMessage {methodName} has no receiver!");
    }
  }

  public class Component : Object {
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go?.transform;
    public override string name { get => go?.name; set => go.name = value; }
    public string tag { get => go.tag; set => go.tag = value; }
    public bool CompareTag(string tag) => go.CompareTag(tag);

    internal virtual void attached() { }
    internal virtual void fixedStep(float dt) { }
    internal virtual void destroyComponent() {
      go?.components.Remove(this);
      destroyed = true;
    }
    internal override void destroyNow() {
      // Destroying a Transform is silently ignored here; Unity also refuses, but it logs an error.
      if (destroyed || this is Transform) return;
      destroyComponent();
    }

    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => go.GetComponentsInChildren(includeInactive, results);
    public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
    public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
  }

  public class Behaviour : Component {
    internal bool enabledRaw = true;
    public bool enabled {
      get => enabledRaw;
      set {
        if (value == enabledRaw) return;
        enabledRaw = value;
        if (this is MonoBehaviour mb && go != null && go.activeInHierarchy) {
          if (value) mb.activate(); else mb.deactivate(false);
        }
      }
    }
    public bool isActiveAndEnabled => enabledRaw && go != null && go.activeInHierarchy;
  }

  public class MonoBehaviour : Behaviour {
    internal bool awoken, started, onEnabled;

    internal void activate() {
      if (!awoken) { awoken = true; Messages.call(this, "Awake"); }
      if (enabledRaw && !onEnabled && !destroyed && go.activeInHierarchy) { onEnabled = true; Messages.call(this, "OnEnable"); }
    }
    internal void deactivate(bool stopRoutines) {
      if (stopRoutines) StopAllCoroutines();
      if (onEnabled) { onEnabled = false; Messages.call(this, "OnDisable"); }
    }
    internal override void destroyComponent() {
      deactivate(true);
      if (awoken) Messages.call(this, "OnDestroy");
      base.destroyComponent();
    }

    public Coroutine StartCoroutine(IEnumerator routine) {
      if (go == null || !go.activeInHierarchy) {
        Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
        return null;
      }
      return Coroutine.start(this, routine);
    }
    public void StopCoroutine(Coroutine routine) => routine?.stop();
    public void StopAllCoroutines() {
      foreach (var c in Loop.routines.ToArray()) if (c.owner == this) c.stop();
    }
  }
}
