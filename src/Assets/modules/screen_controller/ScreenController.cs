/*
 * Switches between screens one at a time and keeps a stack of earlier screens for back navigation.
 * Construction deactivates every given screen's object. show leaves the current screen and enters
 * the new one, and back returns to the top of the history.
 */
using System.Collections.Generic;
using com.tinylabproductions.TLPLib.Functional;

namespace Assets.modules.screen_controller {
  public class ScreenController<A> {
    readonly Stack<IUsableScreen<A>> history = new Stack<IUsableScreen<A>>();

    public Option<IUsableScreen<A>> current { get; private set; } = Option<IUsableScreen<A>>.None;

    public ScreenController(IEnumerable<IUsableScreen<A>> screens) {
      foreach (var screen in screens) screen.gameObject.SetActive(false);
    }

    // A screen that is already in the history is gone back to: the history above it is dropped.
    public void show(IUsableScreen<A> screen) {
      foreach (var previous in current) {
        previous.onLeave();
        if (history.Contains(screen)) while (history.Pop() != screen) { }
        else if (previous.recordInHistory(screen)) history.Push(previous);
      }
      enter(screen);
    }

    public void back() {
      foreach (var screen in current) {
        // Does nothing when the screen handles back itself, has its back button disabled, or the
        // history is empty.
        if (screen.handleBack() || !screen.backButtonEnabled || history.Count == 0) return;
        screen.onLeave();
        enter(history.Pop());
      }
    }

    void enter(IUsableScreen<A> screen) {
      current = screen.some();
      screen.onEnter();
    }
  }
}
