/*
 * Lets other code run callbacks once the play screen's Init exists, through a static current Init
 * and a static waiting list. A callback registered before construction, or while the current
 * Init's object is destroyed, is queued. The next Init constructor runs the queue.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.Screens {
  public class PlayScreen : ScreenBehaviour {
    static Init current;
    static readonly List<Action<Init>> waiting = new List<Action<Init>>();

    public static void onPlayScreenInitialized(Action<Init> act) {
      if (current != null && current.gameObject) act(current);
      else waiting.Add(act);
    }

    public class Init : DefaultScreen, GameUsableScreen {
      readonly PlayScreen backing;

      public Init(PlayScreen backing) : base(ScreensEnum.Play) {
        this.backing = backing;
        current = this;
        var toRun = waiting.ToArray();
        waiting.Clear();
        // The queue is copied and cleared first, so callbacks that register again wait for a later
        // Init. Callbacks whose target is a destroyed Unity object are skipped.
        foreach (var act in toRun) if (!(act.Target is UnityEngine.Object o) || o) act(this);
      }

      public override GameObject gameObject => backing.gameObject;
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => Option<IScreenWithCoinsView>.None;
      // A finished level is not gone back to.
      public override bool recordInHistory(IScreen<ScreensEnum> newScreen) => newScreen.screenType != ScreensEnum.LevelFinished;

      /// <summary>
      /// Clears the shared reference only when it still points at this Init, so a newer screen
      /// stays registered.
      /// </summary>
      public void Dispose() {
        if (current == this) current = null;
      }
    }
  }
}
