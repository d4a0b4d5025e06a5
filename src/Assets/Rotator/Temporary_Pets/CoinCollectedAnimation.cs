/*
 * Shows a floating "+N" label when coins are collected. showAnimation sets the text and position
 * and returns a timeline builder, which is not started here.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Tween.fun_tween;

namespace Assets.Code.Currency {
  [Serializable] public class CoinCollectedAnimationPrefab : TagPrefab<CoinCollectedAnimation> {}

  public class CoinCollectedAnimation : MonoBehaviour {
    [UnityEngine.SerializeField, NotNull] Text _text;

    /// <summary>
    /// Rises 7 units on Y from the spawn point while the text fades from alpha 1 to 0, both running
    /// in parallel for animationDuration; spawning at y = 2 ends at y = 9.
    /// </summary>
    public TweenTimeline.Builder showAnimation(Vector3 spawnIn, uint coinValue, float animationDuration) {
      _text.text = $"+{coinValue}";
      transform.position = spawnIn;
      var position = transform.position;
      return TweenTimeline.parallel(
        transform.tweenPosition(position.withY(position.y + 7), Eases.quadOut, animationDuration),
        _text.tweenColorAlpha(1, 0, Eases.circularIn, animationDuration)
      );
    }
  }
}
