// Stand-in for TLPGame's x-promo buttons (MoreGames): a game place shows an app's logo and forwards its clicks.
using com.tinylabproductions.TLPGame.Configuration;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace MoreGames {
  public sealed class GameLogo {
    public readonly Future<Texture2D> textureFtr;
    public GameLogo(Future<Texture2D> textureFtr) { this.textureFtr = textureFtr; }
  }

  public class GamePlaceBinding : MonoBehaviour {
    [SerializeField] UIClickForwarder _button;
    [SerializeField] Image _logo;

    public UIClickForwarder button => _button;
    public Image logo => _logo;

    public sealed class Init {
      readonly GamePlaceBinding backing;
      public readonly GameLogo gameLogo;

      public Init(GamePlaceBinding backing, GameLogo gameLogo) {
        this.backing = backing;
        this.gameLogo = gameLogo;
      }

      public IObservable<Unit> onClick => backing._button.onClick;
      public GameObject gameObject => backing.gameObject;
      public Transform transform => backing.transform;
    }
  }

  public static class TLPMoreGamesScreen {
    public static class InitBase {
      public static GamePlaceBinding.Init prepareButton(
        XPromoShared shared, XPromoApp app, GamePlaceBinding place, IRxVal<bool> isPointerWithin
      ) {
        var logo = new GameLogo(app.icon ? Future.successful(app.icon) : Future<Texture2D>.async(_ => { }));
        place.logo.color = shared.logoColor;
        logo.textureFtr.onComplete(t =>
          place.logo.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f))
        );
        return new GamePlaceBinding.Init(place, logo);
      }
    }
  }
}
