/*
 * Exposes clicks forwarded from a UI element and reflects an on or off state with two child
 * objects. setEnabled activates one of them and deactivates the other.
 */
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  public class ToggleBinding : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder _clickForwarder;
    [SerializeField, NotNull] GameObject _enabled, _disabled;

    public IObservable<Unit> uiClick => _clickForwarder.onClick;

    public void setEnabled(bool enabled) {
      _enabled.SetActive(enabled);
      _disabled.SetActive(!enabled);
    }
  }
}
