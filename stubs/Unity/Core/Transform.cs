// Stand-in for Unity's Transform and RectTransform: hierarchy and local/world TRS through the parent chain, no rendering.
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine {
  public class Transform : Component, IEnumerable {
    internal Transform parentRaw;
    internal readonly List<Transform> children = new List<Transform>();
    Vector3 lp = Vector3.zero, ls = Vector3.one;
    Quaternion lr = Quaternion.identity;

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

    public Vector3 position {
      get => parentRaw == null ? lp : parentRaw.TransformPoint(lp);
      set => lp = parentRaw == null ? value : parentRaw.InverseTransformPoint(value);
    }
    public Quaternion rotation {
      get => parentRaw == null ? lr : parentRaw.rotation * lr;
      set => lr = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value;
    }
    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 lossyScale => parentRaw == null ? ls : Vector3.Scale(parentRaw.lossyScale, ls);
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public Vector3 TransformPoint(Vector3 p) {
      var q = lp + lr * Vector3.Scale(ls, p);
      return parentRaw == null ? q : parentRaw.TransformPoint(q);
    }
    public Vector3 InverseTransformPoint(Vector3 p) {
      var q = Quaternion.Inverse(lr) * ((parentRaw == null ? p : parentRaw.InverseTransformPoint(p)) - lp);
      return new Vector3(div(q.x, ls.x), div(q.y, ls.y), div(q.z, ls.z));
    }
    static float div(float a, float b) => b == 0 ? 0 : a / b;

    public void Rotate(float xAngle, float yAngle, float zAngle) => lr = lr * Quaternion.Euler(xAngle, yAngle, zAngle);

    public Transform parent => parentRaw;
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays) {
      if (p == parentRaw) return;
      for (var a = p; a != null; a = a.parentRaw) if (a == this) { Debug.LogError("SetParent: cannot parent to own child"); return; }
      var was = gameObject.activeInHierarchy;
      Vector3 wp = position, wsc = lossyScale;
      var wr = rotation;
      setParentRaw(p);
      if (worldPositionStays) {
        position = wp;
        rotation = wr;
        var ps = p == null ? Vector3.one : p.lossyScale;
        ls = new Vector3(div(wsc.x, ps.x), div(wsc.y, ps.y), div(wsc.z, ps.z));
      }
      var now = gameObject.activeInHierarchy;
      if (was != now) { if (now) gameObject.activateTree(); else gameObject.deactivateTree(); }
    }
    internal void setParentRaw(Transform p) {
      parentRaw?.children.Remove(this);
      parentRaw = p;
      p?.children.Add(this);
    }

    public int childCount => children.Count;
    /// <summary>
    /// An out-of-range index throws the list's ArgumentOutOfRangeException here, while Unity throws
    /// a UnityException.
    /// </summary>
    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    /// <summary>
    /// On a root transform this does nothing, while Unity moves a root object to the end of its
    /// scene's root objects.
    /// </summary>
    public void SetAsLastSibling() {
      if (parentRaw == null) return;
      parentRaw.children.Remove(this);
      parentRaw.children.Add(this);
    }
  }

  public sealed class RectTransform : Transform {
    public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
  }
}
