/*
 * Registers each instance with a static tracker as it is enabled and disabled in Unity. Outside
 * code can switch an instance's game object on or off with setActive. Calling setActive(false)
 * makes Unity fire OnDisable, which reports the instance to the tracker's onDisable.
 */
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Data;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  public class GreedyGameEnableGameObjectOnActivePromotion : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    public static readonly ActiveInstanceTracker<GreedyGameEnableGameObjectOnActivePromotion> instances = new ActiveInstanceTracker<GreedyGameEnableGameObjectOnActivePromotion>();

    public void setActive(bool active) => gameObject.SetActive(active);

    public void OnEnable() => instances.onEnable(this);
    public void OnDisable() => instances.onDisable(this);
  }
}
