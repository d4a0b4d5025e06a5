// The game's logo on the start screen, with the offset it gives the play button.
using UnityEngine;

namespace Assets.Code.UI {
  public class LogoUIBinding : MonoBehaviour {
    [SerializeField] Vector3 _playButtonOffset;
    public Vector3 playButtonOffset => _playButtonOffset;
  }
}
