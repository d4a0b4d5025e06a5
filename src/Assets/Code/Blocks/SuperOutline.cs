/*
 * Holds an outline color, black by default, which effectColor reads and writes.
 */
using UnityEngine;

namespace Code.Blocks {
  public class SuperOutline : MonoBehaviour {
    [SerializeField] Color _effectColor = Color.black;
    public Color effectColor { get => _effectColor; set => _effectColor = value; }
  }
}
