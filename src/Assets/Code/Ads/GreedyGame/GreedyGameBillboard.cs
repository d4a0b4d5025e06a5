/*
 * Shows a random texture from a static list shared by all billboards on a sprite. When the list is
 * empty, the serialized noFillMode decides what happens: disable the object through the base
 * class, or keep the default sprite.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.tinylabproductions.TLPLib.Extensions;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  public class GreedyGameBillboard : GreedyGameNativeAd {

    [SerializeField] NoFillMode noFillMode;

    public override IList<Texture2D> textureSource => textures;

    [NonSerialized] public static ImmutableList<Texture2D> textures = ImmutableList<Texture2D>.Empty;

    public enum NoFillMode {
      DisableGameObject, LeaveDefaultTexture
    }

    /// <summary>
    /// Only DisableGameObject defers to the base, which hides the object. LeaveDefaultTexture just
    /// logs, so the sprite keeps whatever texture it had.
    /// </summary>
    protected override void onNoTexture() {
      if (noFillMode == NoFillMode.DisableGameObject) base.onNoTexture();
      else if (shouldLog) log("No texture, leaving default for game object");
    }
  }
}
