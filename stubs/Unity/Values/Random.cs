// Stand-in for Unity's Random: one seedable generator (InitState) behind Unity's static API.
namespace UnityEngine {
  public static class Random {
    static System.Random rng = new System.Random();

    public static void InitState(int seed) => rng = new System.Random(seed);
    public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
    public static float Range(float min, float max) => min + (max - min) * (float) rng.Next(0, 16777217) / 16777216f;
  }
}
