/*
 * Declares an empty MonoBehaviour with no members or behaviour of its own.
 */
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  public class PausePanelBinding : MonoBehaviour { }
}
