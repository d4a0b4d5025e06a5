// The game's level coins counter view (the prefab that LevelCoinsCounterViewPrefab tags).
using UnityEngine;

namespace Assets.Code.Currency {
  public class LevelCoinsCounterView : MonoBehaviour { }
}
