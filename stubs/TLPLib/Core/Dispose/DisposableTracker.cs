// Replacement for TLPLib's disposable trackers (collect subscriptions, dispose them all at once), written from their callers.
using System;
using System.Collections.Generic;

namespace com.tinylabproductions.TLPLib.dispose {
  public interface IDisposableTracker : IDisposable {
    void track(IDisposable a);
  }

  public sealed class DisposableTracker : IDisposableTracker {
    readonly List<IDisposable> list = new List<IDisposable>();
    public void track(IDisposable a) => list.Add(a);
    public void Dispose() {
      var copy = list.ToArray();
      list.Clear();
      foreach (var d in copy) d.Dispose();
    }
  }

  public sealed class NoOpDisposableTracker : IDisposableTracker {
    public static readonly NoOpDisposableTracker instance = new NoOpDisposableTracker();
    NoOpDisposableTracker() { }
    public void track(IDisposable a) { }
    public void Dispose() { }
  }
}
