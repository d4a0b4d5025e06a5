/*
 * Upgradable asset that reuses the rocket data and level types, separated from the rocket asset
 * only by its preferences key "drill".
 */
using JetBrains.Annotations;
using UnityEngine;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.validations;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/Drill")]
public class UpgradableDrill : 
  UpgradableSO<RocketUpgradeData, RocketUpgradeDataWithPrice> {

  public override string preferencesKey { get; } = "drill";
}
