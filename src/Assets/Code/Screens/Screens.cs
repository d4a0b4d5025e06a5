/*
 * Provides base screen implementations for the generic screen controller. DefaultScreen activates
 * its object on enter and disables it on leave. By default it leaves back to the controller and
 * records every transition in history. ForwardedScreen passes every member through to a wrapped
 * screen. The interfaces add disposal and an optional coins-view capability.
 */
using System;
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  public abstract class ScreenBehaviour : MonoBehaviour { }

  public abstract class DefaultScreen : IUsableScreen<ScreensEnum> {
    readonly string customName;

    protected DefaultScreen(ScreensEnum screenType, string customName = null) {
      this.screenType = screenType;
      this.customName = customName;
    }

    public ScreensEnum screenType { get; }
    /// <summary>
    /// The custom name wins when one is given; otherwise the enum name, such as LevelSelect, is
    /// used.
    /// </summary>
    public string baseScreenName => customName ?? screenType.ToString();
    public abstract GameObject gameObject { get; }
    public virtual bool backButtonEnabled => true;

    public virtual void onEnter() => gameObject.SetActive(true);
    public virtual void onLeave() => disable();
    public virtual void disable() => gameObject.SetActive(false);
    /// <summary>
    /// Returning false lets the controller carry out its own back navigation.
    /// </summary>
    public virtual bool handleBack() => false;
    /// <summary>
    /// True means this screen is pushed onto the history when leaving it for newScreen.
    /// </summary>
    public virtual bool recordInHistory(IScreen<ScreensEnum> newScreen) => true;
  }

  public abstract class ForwardedScreen<A> : IUsableScreen<ScreensEnum> where A : IUsableScreen<ScreensEnum> {
    protected readonly A backing;

    protected ForwardedScreen(A backing) { this.backing = backing; }

    public ScreensEnum screenType => backing.screenType;
    public string baseScreenName => backing.baseScreenName;
    public GameObject gameObject => backing.gameObject;
    public bool backButtonEnabled => backing.backButtonEnabled;
    public void onEnter() => backing.onEnter();
    public void onLeave() => backing.onLeave();
    public void disable() => backing.disable();
    public bool handleBack() => backing.handleBack();
    public bool recordInHistory(IScreen<ScreensEnum> newScreen) => backing.recordInHistory(newScreen);
  }

  public interface IScreenWithCoinsView {
    IRxVal<bool> coinsViewEnabled { get; }
  }

  public interface GameUsableScreen : IUsableScreen<ScreensEnum>, IDisposable {
    Option<IScreenWithCoinsView> asScreenWithCoinsView { get; }
  }

  public static class ScreensBinding {
    public interface IWorldBoundedScreen : GameUsableScreen {
      void diposeWorldBoundedScreen();
    }
  }
}
