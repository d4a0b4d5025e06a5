// Stand-in for TLPGame's analytics (TLPAnalytics): the reported events are kept in a list, nothing is sent.
using System.Collections.Generic;

namespace com.tinylabproductions.TLPGame.Analytics {
  public interface IAnalyticsEvent { }

  public sealed record AE_LinkClicked(string url) : IAnalyticsEvent;

  public sealed class TLPAnalytics {
    readonly List<IAnalyticsEvent> _reported = new List<IAnalyticsEvent>();

    public void report(IAnalyticsEvent evt) => _reported.Add(evt);
  }
}
