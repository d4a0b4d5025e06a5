/*
 * Fixes TagPrefab's type argument to LevelCoinsCounterView as a concrete serializable class.
 */
using System;
using com.tinylabproductions.TLPLib.Data;

namespace Assets.Code.Currency {
  [Serializable] 
  public class LevelCoinsCounterViewPrefab : TagPrefab<LevelCoinsCounterView> {}
}
