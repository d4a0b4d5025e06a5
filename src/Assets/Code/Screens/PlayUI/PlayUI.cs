// The game's in-level UI (the prefab a world names).
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class PlayUI : MonoBehaviour { }
}
