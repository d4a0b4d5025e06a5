// Stand-in for Unity's Quaternion: real rotation math (Unity's Z-X-Y Euler order, degrees).
using System;

namespace UnityEngine {
  [Serializable]
  public struct Quaternion : IEquatable<Quaternion> {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    static Quaternion axis(float degrees, float ax, float ay, float az) {
      var h = degrees * Mathf.Deg2Rad * 0.5f; var s = (float) Math.Sin(h);
      return new Quaternion(ax * s, ay * s, az * s, (float) Math.Cos(h));
    }
    public static Quaternion Euler(float x, float y, float z) => axis(y, 0, 1, 0) * axis(x, 1, 0, 0) * axis(z, 0, 0, 1);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

    public Vector3 eulerAngles {
      get {
        float m12 = 2 * (y * z - w * x), m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y);
        float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z), m00 = 1 - 2 * (y * y + z * z), m20 = 2 * (x * z - w * y);
        var sx = Mathf.Clamp(-m12, -1, 1);
        float ex = (float) Math.Asin(sx), ey, ez;
        if (Math.Abs(sx) < 0.99999f) { ey = (float) Math.Atan2(m02, m22); ez = (float) Math.Atan2(m10, m11); }
        else { ey = (float) Math.Atan2(-m20, m00); ez = 0; }
        return new Vector3(norm(ex * Mathf.Rad2Deg), norm(ey * Mathf.Rad2Deg), norm(ez * Mathf.Rad2Deg));
      }
    }
    static float norm(float deg) { var r = Mathf.Repeat(deg, 360); return r >= 360 - 1e-4f ? 0 : r; }

    static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public static Quaternion Inverse(Quaternion q) {
      var n = Dot(q, q); return n == 0 ? q : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
      a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var u = new Vector3(q.x, q.y, q.z);
      var t = Vector3.Cross(u, v) * 2;
      return v + t * q.w + Vector3.Cross(u, t);
    }

    /// <summary>
    /// Only exact component Equals is defined here. Unity's Quaternion also has an == operator that
    /// treats rotations as equal when their dot product is nearly 1; this stub has none.
    /// </summary>
    public bool Equals(Quaternion o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
    public override bool Equals(object o) => o is Quaternion q && Equals(q);
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);
  }
}
