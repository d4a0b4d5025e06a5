/*
 * Defines the screen contract used by the screen controller and derives analytics names from
 * screens.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace Assets.modules.screen_controller {
  public interface IScreen<A> {
    A screenType { get; }
    string baseScreenName { get; }
  }

  public interface IUsableScreen<A> : IScreen<A> {
    GameObject gameObject { get; }
    bool backButtonEnabled { get; }
    void onEnter();
    void onLeave();
    void disable();
    bool handleBack();
    bool recordInHistory(IScreen<A> newScreen);
  }

  public static class ScreenExts {
    /// <summary>
    /// Inserts an underscore before each capital that follows a lowercase letter or digit, then
    /// lowercases everything, so LevelSelect becomes level_select.
    /// </summary>
    public static string analyticsScreenName<A>(this IScreen<A> screen) =>
      Regex.Replace(screen.baseScreenName, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();
  }
}
