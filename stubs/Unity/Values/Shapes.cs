// Stand-in for Unity's Rect and Bounds: axis-aligned boxes with real containment math.
using System;

namespace UnityEngine {
  [Serializable]
  public struct Rect {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

    public float xMax => x + width;
    public float yMax => y + height;
    public bool Contains(Vector2 p) => p.x >= x && p.x < xMax && p.y >= y && p.y < yMax;
  }

  [Serializable]
  public struct Bounds {
    public Vector3 center, extents;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

    public Vector3 size => extents * 2;
    /// <summary>
    /// Unity's Bounds also offers max, Contains and Encapsulate; this stub has only size and min.
    /// </summary>
    public Vector3 min => center - extents;
  }
}
