using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.TLPLib.Data;

namespace Assets.Code.MiniGames {
  public class MiniGameSelectButton : MonoBehaviour {
    [NotNull] [SerializeField] UIClickForwarder _button;
    [NotNull] [SerializeField] GameObject _lockedImage;

    public IObservable<Unit> onClick => _button.onClick;
    public GameObject lockedImage => _lockedImage;
  }
}
