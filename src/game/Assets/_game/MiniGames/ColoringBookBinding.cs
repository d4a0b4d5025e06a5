// The game's coloring book mini game scene root (the component that ColoringBookSceneRef points at).
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class ColoringBookBinding : MonoBehaviour { }
}
