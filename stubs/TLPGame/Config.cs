// Stand-ins for TLPGame's configuration, init and notification data types: the x-promo config holds the apps its
// creator gives it (no network), a delayed-init subsystem builds its value on the first tryInit.
using System;
using System.Collections.Immutable;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;

namespace com.tinylabproductions.TLPGame.Configuration {
  public interface IImmediateConfig { }

  public readonly struct CfgSubVer {
    public readonly uint value;
    public CfgSubVer(uint value) { this.value = value; }
  }

  public sealed class GridButtonSettings {
    public readonly Option<string> trackingIconView;
    public GridButtonSettings(Option<string> trackingIconView) { this.trackingIconView = trackingIconView; }
  }

  public sealed class XPromoApp {
    public readonly string url;
    public readonly bool isInstalled;
    public readonly Texture2D icon;
    public readonly GridButtonSettings gridButtonSettings;

    public XPromoApp(string url, bool isInstalled, Texture2D icon, GridButtonSettings gridButtonSettings) {
      this.url = url;
      this.isInstalled = isInstalled;
      this.icon = icon;
      this.gridButtonSettings = gridButtonSettings;
    }

    public override string ToString() => $"XPromoApp({url}, installed: {isInstalled})";
  }

  public sealed class XPromoShared {
    public readonly Color logoColor;
    public XPromoShared(Color logoColor) { this.logoColor = logoColor; }
  }

  public sealed class TLPXPromoStatefulConfig {
    public readonly XPromoShared shared;
    public readonly ImmutableList<XPromoApp> apps;

    public TLPXPromoStatefulConfig(XPromoShared shared, ImmutableList<XPromoApp> apps) {
      this.shared = shared;
      this.apps = apps;
    }
  }
}

namespace com.tinylabproductions.TLPGame.Init {
  public interface IDelayedInitSubsystem<A> {
    Future<A> future { get; }
    void tryInit();
  }

  public sealed class DelayedInitSubsystem<A> : IDelayedInitSubsystem<A> {
    readonly Func<A> create;
    Promise<A> promise;
    public Future<A> future { get; }

    public DelayedInitSubsystem(Func<A> create) {
      this.create = create;
      future = Future<A>.async(p => promise = p);
    }

    public void tryInit() {
      if (!future.isCompleted) promise.complete(create());
    }
  }

  public sealed class UnlockedFeatures {
    public readonly bool showExternalLinks;
    public UnlockedFeatures(bool showExternalLinks) { this.showExternalLinks = showExternalLinks; }
  }
}

namespace com.tinylabproductions.TLPGame.LocalNotifications {
  public sealed record NotificationTexts(string title, string text);
}
