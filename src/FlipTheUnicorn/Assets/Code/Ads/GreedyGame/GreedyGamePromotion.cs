/*
 * Exposes a serialized logo binding through Init and swaps a SpriteRenderer's texture, keeping the
 * old sprite's relative pivot and world width, or centring the pivot when there is no old sprite.
 */
using JetBrains.Annotations;
using Assets.Code.UI;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  public class GreedyGamePromotion : MonoBehaviour {
    [SerializeField, NotNull] LogoUIBinding _logo;

    public class Init {
      public readonly LogoUIBinding logo;
      public Init(GreedyGamePromotion backing) { logo = backing._logo; }
    }
  }

  public static class SpriteRendererTextureExts {
    public static void replaceSpriteTexture(this SpriteRenderer renderer, Texture2D texture) {
      var old = renderer.sprite;
      var rect = new Rect(0, 0, texture.width, texture.height);
      renderer.sprite = old
        ? Sprite.Create(
          texture, rect, new Vector2(old.pivot.x / old.rect.width, old.pivot.y / old.rect.height),
          old.pixelsPerUnit * texture.width / old.rect.width
        )
        : Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
    }
  }
}
