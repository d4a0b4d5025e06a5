/*
 * Holds the world select mini games button's click forwarder and inner transform. This is the
 * button prefab type that MiniGamesData references.
 */
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.MiniGames {
  public class MiniGamesWorldButton : MonoBehaviour {
    [NotNull] [SerializeField] UIClickForwarder _clickForwarder;
    [NotNull] [SerializeField] Transform _innerElement;

    public UIClickForwarder clickForwarder => _clickForwarder;
    public Transform innerElement => _innerElement;
  }
}
