/*
 * Defines the events that screens emit when buttons are pressed. Parameterless events are sealed
 * classes with one shared static instance, so listeners can match them by reference or by type.
 * The refill and more-games events carry data and are created per use.
 */
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPGame.Configuration;
using UnityEngine;

namespace Assets.Code.Screens.Events {
  public abstract class ScreenEvent {
    /// <summary>
    /// Subclasses without an override print only their class name, for example
    /// ScreenEventHomeClicked.
    /// </summary>
    public override string ToString() => GetType().Name;
  }

  public sealed class ScreenEventBackClicked : ScreenEvent {
    public static readonly ScreenEventBackClicked default_ = new ScreenEventBackClicked();
  }

  public sealed class ScreenEventRestartClicked : ScreenEvent {
    public static readonly ScreenEventRestartClicked instance = new ScreenEventRestartClicked();
  }

  public sealed class ScreenEventNextLevelClicked : ScreenEvent {
    public static readonly ScreenEventNextLevelClicked instance = new ScreenEventNextLevelClicked();
  }

  public sealed class ScreenEventHomeClicked : ScreenEvent {
    public static readonly ScreenEventHomeClicked instance = new ScreenEventHomeClicked();
  }

  public sealed class ScreenEventContinueClicked : ScreenEvent {
    public static readonly ScreenEventContinueClicked instance = new ScreenEventContinueClicked();
  }

  public sealed class ScreenEventNoAdsClicked : ScreenEvent {
    public static readonly ScreenEventNoAdsClicked instance = new ScreenEventNoAdsClicked();
  }

  public sealed class ScreenEventRefillClicked : ScreenEvent {
    public enum Mode { Free, Buy, WatchAd }

    public readonly Mode mode;
    public readonly string screenName;

    public ScreenEventRefillClicked(Mode mode, string screenName) {
      this.mode = mode;
      this.screenName = screenName;
    }

    /// <summary>
    /// Prints the mode and the screen name, for example ScreenEventRefillClicked(Buy, Start).
    /// </summary>
    public override string ToString() => $"{nameof(ScreenEventRefillClicked)}({mode}, {screenName})";
  }

  public sealed class ScreenEventMoreGamesClicked : ScreenEvent {
    /// <summary>
    /// Pairs a cross-promoted app with a future for its logo texture, which may not have completed
    /// yet.
    /// </summary>
    public sealed class XPromoGameData {
      public readonly XPromoApp app;
      public readonly Future<Texture2D> logo;

      public XPromoGameData(XPromoApp app, Future<Texture2D> logo) {
        this.app = app;
        this.logo = logo;
      }
    }

    public readonly IScreen<ScreensEnum> screen;
    public readonly Option<XPromoGameData> game;

    /// <summary>
    /// game may be None, meaning no promoted game accompanies the click.
    /// </summary>
    public ScreenEventMoreGamesClicked(IScreen<ScreensEnum> screen, Option<XPromoGameData> game) {
      this.screen = screen;
      this.game = game;
    }

    /// <summary>
    /// Convenience overload that wraps a present game in an Option.
    /// </summary>
    public ScreenEventMoreGamesClicked(IScreen<ScreensEnum> screen, XPromoGameData game)
      : this(screen, new Option<XPromoGameData>(game)) { }
  }
}
