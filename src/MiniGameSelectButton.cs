/*
 * Exposes a mini game selection button's click stream, taken directly from its click forwarder,
 * along with its locked image object, which callers can show or hide.
 */
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using com.tinylabproductions.TLPLib.Data;

namespace Assets.Code.MiniGames {
  public class MiniGameSelectButton : MonoBehaviour {
    [NotNull] [SerializeField] UIClickForwarder _button;
    [NotNull] [SerializeField] GameObject _lockedImage;

    public IObservable<Unit> onClick => _button.onClick;
    public GameObject lockedImage => _lockedImage;
  }
}
