// Stand-in for Unity's Mathf: float math with Unity's semantics (clamped Lerp, Sign(0) == 1, banker's rounding).
using System;

namespace UnityEngine {
  public static class Mathf {
    public const float PI = (float) Math.PI;
    public const float Deg2Rad = PI / 180f;
    public const float Rad2Deg = 180f / PI;
    public const float Epsilon = float.Epsilon;

    public static float Abs(float f) => Math.Abs(f);
    public static float Sign(float f) => f >= 0 ? 1 : -1;
    public static float Sin(float f) => (float) Math.Sin(f);
    public static float Cos(float f) => (float) Math.Cos(f);
    public static float Atan2(float y, float x) => (float) Math.Atan2(y, x);
    public static float Sqrt(float f) => (float) Math.Sqrt(f);
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static int CeilToInt(float f) => (int) Math.Ceiling(f);
    public static int RoundToInt(float f) => (int) Math.Round(f);

    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
    public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0;
    public static float Repeat(float t, float length) => Clamp(t - (float) Math.Floor(t / length) * length, 0, length);
    public static float LerpAngle(float a, float b, float t) {
      var d = Repeat(b - a, 360);
      return a + (d > 180 ? d - 360 : d) * Clamp01(t);
    }
    public static float MoveTowards(float current, float target, float maxDelta) =>
      Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
    public static bool Approximately(float a, float b) => Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), Epsilon * 8);
  }
}
