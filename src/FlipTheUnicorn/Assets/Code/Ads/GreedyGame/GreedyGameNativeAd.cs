/*
 * Base for ad components that wait until the play screen is initialized. They then pick a random
 * texture from the subclass's textureSource and put it into a sprite renderer. When no texture
 * comes back, onNoTexture runs, which by default disables the game object.
 */
using System.Collections.Generic;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Logger;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  public abstract class GreedyGameNativeAd : MonoBehaviour, IMB_Awake {
    [SerializeField] SpriteRenderer spriteToReplace;

    public abstract IList<Texture2D> textureSource { get; }

    public void Awake() {
      Screens.PlayScreen.onPlayScreenInitialized(_ => {
        // random yields an option; when it holds no texture, as with an empty source, onNoTexture
        // handles the case instead.
        var texture = textureSource.random();
        if (texture.isSome) {
          var tex = texture.get;
          spriteToReplace.replaceSpriteTexture(tex);
          if (shouldLog) Log.d.verbose($"Replaced texture with {tex}");
        }
        else onNoTexture();
      });
    }

    protected virtual void onNoTexture() {
      gameObject.SetActive(false);
      if (shouldLog) log("No texture, disabling game object.");
    }

    /// <summary>
    /// Both helpers use the default logger at verbose level. Callers check shouldLog first, so
    /// message strings are only built when verbose logging is on.
    /// </summary>
    protected bool shouldLog => Log.d.isVerbose();
    protected void log(object o) => Log.d.verbose($"[{nameof(GreedyGameNativeAd)}|{name}] {o}");
  }
}
