/*
 * Declares an empty MonoBehaviour for a level coins counter view.
 */
using UnityEngine;

namespace Assets.Code.Currency {
  public class LevelCoinsCounterView : MonoBehaviour { }
}
