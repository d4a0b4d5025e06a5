// The game's pause panel binding: the panel object the Minecraft pause panel is built on.
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  public class PausePanelBinding : MonoBehaviour { }
}
