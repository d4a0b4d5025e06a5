/*
 * Turns clicks on an ordered array of level buttons into a stream of level ids in this panel's
 * world.
 */
using Assets.Code.Models;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.ScreenElements {
  public class LevelSelectPanelBase : MonoBehaviour {
    [SerializeField, NotNull] WorldBinding _world;
    [SerializeField, NotNull] UIClickForwarder[] _levelButtons;

    Subject<LevelId> _levelButtonClick;

    /// <summary>
    /// Built and subscribed only on the first read, so later reads share one subject. Button index
    /// i yields level i + 1, so the third button emits level 3.
    /// </summary>
    public Subject<LevelId> levelButtonClick {
      get {
        if (_levelButtonClick == null) {
          _levelButtonClick = new Subject<LevelId>();
          for (var i = 0; i < _levelButtons.Length; i++) {
            var levelId = new LevelId(_world.prefix, new LevelNumber(i + 1));
            _levelButtons[i].onClick.subscribe(gameObject, _ => _levelButtonClick.push(levelId));
          }
        }
        return _levelButtonClick;
      }
    }
  }
}
