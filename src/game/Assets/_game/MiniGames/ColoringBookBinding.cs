/*
 * Declares an empty MonoBehaviour component with no fields or logic.
 */
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class ColoringBookBinding : MonoBehaviour { }
}
