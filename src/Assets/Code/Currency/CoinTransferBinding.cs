/*
 * Holds the amount label and coin image of a coin-transfer view.
 */
using UnityEngine;
using UnityEngine.UI;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Data;

namespace Assets.Code.Currency {
  public class CoinTransferBinding : MonoBehaviour {
    public Text amount;
    public Image coinImage;
  }
}
