/*
 * Defines an asset, created through the Game/Mini Games Data create menu, that holds the prefabs
 * used to build the mini games UI. These are the screen, the small and large start screen buttons,
 * and the world select button. UnityOptionMiniGames is a concrete, non-generic subclass of
 * UnityOption for this asset type, so it can be used as a serialized field.
 */
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  [CreateAssetMenu(menuName = "Game/Mini Games Data")]
  public class MiniGamesData : ScriptableObject {
    [NotNull] [SerializeField] MiniGamesScreen _screenPrefab;
    [SerializeField] [NotNull] UIClickForwarder _buttonPrefabSmall;
    [SerializeField] [NotNull] UIClickForwarder _buttonPrefabLarge;
    [SerializeField] [NotNull] MiniGamesWorldButton _buttonPrefabWorld;
    
    public MiniGamesScreen screenPrefab => _screenPrefab;
    public UIClickForwarder buttonPrefabSmall => _buttonPrefabSmall;
    public UIClickForwarder buttonPrefabLarge => _buttonPrefabLarge;
    public MiniGamesWorldButton buttonPrefabWorld => _buttonPrefabWorld;
  }

  [System.Serializable] public class UnityOptionMiniGames : UnityOption<MiniGamesData> {}
}
