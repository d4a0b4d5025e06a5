/*
 * An empty MonoBehaviour: attaching it adds no fields or behaviour.
 */
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class PlayUI : MonoBehaviour { }
}
