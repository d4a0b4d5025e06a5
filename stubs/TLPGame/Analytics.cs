// Stand-in for TLPGame's analytics (TLPAnalytics): reported events go nowhere.

namespace com.tinylabproductions.TLPGame.Analytics {
  public interface IAnalyticsEvent { }

  public sealed record AE_LinkClicked(string url) : IAnalyticsEvent;

  public sealed class TLPAnalytics {
    public void report(IAnalyticsEvent evt) { }
  }
}
