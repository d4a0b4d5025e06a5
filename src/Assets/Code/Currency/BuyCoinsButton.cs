/*
 * Holds the serialized references of a coin-purchase button: the click forwarder, amount and price
 * labels, optional free-amount text and no-ads object. Read-only properties let other code read
 * them without reassigning them.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.unity_serialization;

namespace Assets.Code.Currency {
  public class BuyCoinsButton : MonoBehaviour {
    [SerializeField] UIClickForwarder _button;
    [SerializeField] Text _amount, _price;
    [SerializeField] UnityOptionText _freeAmount;
    [SerializeField] UnityOptionGameObject _noAds;

    public UIClickForwarder button { get { return _button; } }
    public Text amount { get { return _amount; } }
    public Text price { get { return _price; } }
    public UnityOptionText freeAmount { get { return _freeAmount; } }
    public UnityOptionGameObject noAds { get { return _noAds; } }
  }
}
