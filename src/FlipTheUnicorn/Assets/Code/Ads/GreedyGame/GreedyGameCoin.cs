/*
 * Coin variant of the native ad. Every coin shares one static texture list, which starts empty,
 * and an empty list makes the base class disable the object.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.tinylabproductions.TLPLib.Extensions;

namespace Assets.Code.Ads.GreedyGame {
  public class GreedyGameCoin : GreedyGameNativeAd {
    public override IList<UnityEngine.Texture2D> textureSource => textures;

    [NonSerialized] public static ImmutableList<UnityEngine.Texture2D> textures = ImmutableList<UnityEngine.Texture2D>.Empty;
  }
}
