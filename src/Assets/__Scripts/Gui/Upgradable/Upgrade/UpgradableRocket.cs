/*
 * Upgradable asset with rocket levels, under preferences key "rocket".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/Rocket")]
public class UpgradableRocket : UpgradableSO<RocketUpgradeData, RocketUpgradeDataWithPrice> {
  public override string preferencesKey { get; } = "rocket";
}
