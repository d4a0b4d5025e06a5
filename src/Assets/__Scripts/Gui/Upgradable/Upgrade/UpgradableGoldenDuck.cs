/*
 * Upgradable asset with golden duck levels, under preferences key "golden-duck".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/GoldenDuck")]
public class UpgradableGoldenDuck : 
  UpgradableSO<GoldenDuckUpgradeData, GoldenDuckUpgradeDataWithPrice> {

  public override string preferencesKey { get; } = "golden-duck";
}
