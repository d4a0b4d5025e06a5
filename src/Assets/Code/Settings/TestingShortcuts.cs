/*
 * Holds a single process-wide static flag that starts as false.
 */
namespace Assets.Code.Settings {
  public static class TestingShortcuts {
    public static bool enabled;
  }
}
