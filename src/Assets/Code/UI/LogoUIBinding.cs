/*
 * Exposes an offset vector set in the editor, with no other behaviour.
 */
using UnityEngine;

namespace Assets.Code.UI {
  public class LogoUIBinding : MonoBehaviour {
    [SerializeField] Vector3 _playButtonOffset;
    public Vector3 playButtonOffset => _playButtonOffset;
  }
}
