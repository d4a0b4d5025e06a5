// The game's testing shortcuts switch (e.g. R restarts a finished level when on).
namespace Assets.Code.Settings {
  public static class TestingShortcuts {
    public static bool enabled;
  }
}
