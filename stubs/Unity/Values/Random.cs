// Stand-in for Unity's Random: one shared generator behind Unity's static Range (int max exclusive, float max inclusive).
namespace UnityEngine {
  public static class Random {
    static readonly System.Random rng = new System.Random();

    public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
    public static float Range(float min, float max) => min + (max - min) * (float) rng.Next(0, 16777217) / 16777216f;
  }
}
