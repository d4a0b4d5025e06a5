/*
 * Exposes a scene-wide Level. Awake stores it, and the getter searches the scene whenever no live
 * instance is stored.
 */
using UnityEngine;

namespace Assets.Code {
  public class Level : MonoBehaviour {
    static Level _instance;

    public static Level instance => _instance ? _instance : (_instance = FindObjectOfType<Level>());

    [SerializeField] WorldBindingLevelPart _worldBindingLp;
    public WorldBindingLevelPart worldBindingLp => _worldBindingLp;

    void Awake() => _instance = this;
  }
}
