/*
 * A screen whose Init exposes click streams from an unlock button and a close button. Its object
 * is activated and deactivated through DefaultScreen. It has no coins view and nothing to dispose.
 */
using Assets.Code.Screens.enums;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Unlock {
  public class ItemUnlockScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder _unlock, _close;

    public class Init : DefaultScreen, GameUsableScreen {
      readonly ItemUnlockScreen backing;

      /// <summary>
      /// The screen type is passed in, so this component can be registered under any ScreensEnum
      /// value.
      /// </summary>
      public Init(ItemUnlockScreen backing, ScreensEnum screen) : base(screen) {
        this.backing = backing;
      }

      public IObservable<Unit> unlockClicked => backing._unlock.onClick;
      public IObservable<Unit> closeClicked => backing._close.onClick;

      public override GameObject gameObject => backing.gameObject;
      public virtual Option<IScreenWithCoinsView> asScreenWithCoinsView => Option<IScreenWithCoinsView>.None;
      public void Dispose() { }
    }
  }
}
