/*
 * Serializable per-level coin settings: the collect animation and counter prefabs, collect and
 * counter modes with defaults, and an always-show flag, all exposed read-only.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Currency {
  [Serializable]
  public class LevelCoinsData {
    [SerializeField, NotNull] CoinCollectedAnimationPrefab _coinCollectedAnimationPrefab;
    [SerializeField, NotNull] LevelCoinsCounterViewPrefab _coinsCounterPrefab;
    
    [SerializeField] CoinsCollectOptions _coinsCollectOptions = CoinsCollectOptions.InstantlyAddedToPlayerCoins;
    [SerializeField] CoinsCounterOptions _coinsCounterOptions = CoinsCounterOptions.ShowCoinsCollectedInLevel;
    [SerializeField] bool _alwaysShowCoinsCounter;
    
    public CoinCollectedAnimationPrefab coinCollectedAnimationPrefab => _coinCollectedAnimationPrefab;
    public LevelCoinsCounterViewPrefab coinsCounterPrefab => _coinsCounterPrefab;
    public bool alwaysShowCoinsCounter => _alwaysShowCoinsCounter;
    public CoinsCollectOptions coinsCollectOptions => _coinsCollectOptions;
    public CoinsCounterOptions coinsCounterOptions => _coinsCounterOptions;
  }
}
