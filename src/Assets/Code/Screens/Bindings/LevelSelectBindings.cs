/*
 * Binds two panels to scene objects. One shows a level's number and two achievement descriptions,
 * and exposes its play and close buttons. The other exposes refill option buttons and can show or
 * hide itself.
 */
using Assets.Code.Models;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings {
  public class LevelInfoPanelBinding : MonoBehaviour {
    [SerializeField, NotNull] GameObject _playButton, _closeButton;
    [SerializeField, NotNull] Text _levelNumber, _achievement1, _achievement2;

    public GameObject playButton => _playButton;
    public GameObject closeButton => _closeButton;

    public void setLevel(LevelId levelId, WorldModel world) {
      _levelNumber.text = levelId.level.ToString();
      // Achievements are looked up in the world's binding by the full level id, not by the number
      // alone.
      var achievements = world.binding.getAchievements(levelId);
      _achievement1.text = achievements.achievement1.description();
      _achievement2.text = achievements.achievement2.description();
    }
  }

  public class GasRefillPanelBinding : MonoBehaviour {
    [SerializeField, NotNull] GameObject _closeButton, _freeRefill, _buyRefill, _watchVideo;

    public GameObject closeButton => _closeButton;
    public GameObject freeRefill => _freeRefill;
    public GameObject buyRefill => _buyRefill;
    public GameObject watchVideo => _watchVideo;

    public void show() => gameObject.SetActive(true);
    public void hide() => gameObject.SetActive(false);
  }
}
