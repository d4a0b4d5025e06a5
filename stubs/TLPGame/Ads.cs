// Stand-in for TLPGame's ad networks (TLPAds): no ad is ever available and a rewarded ad is never watched.
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using UnityEngine;

namespace com.tinylabproductions.TLPGame.AdNetworks {
  public sealed class TLPAds {
    public IRxVal<bool> rewardedAdAvailable { get; } = RxVal.cached(false);

    public Option<RewardedAdResult> showRewarded(string placement) {
      Debug.Log($"[TLPAds] no rewarded ad available for '{placement}'");
      return F.some(new RewardedAdResult(Future.successful(false)));
    }
  }

  public sealed class RewardedAdResult {
    public readonly Future<bool> videoWatched;
    public RewardedAdResult(Future<bool> videoWatched) { this.videoWatched = videoWatched; }
  }
}
