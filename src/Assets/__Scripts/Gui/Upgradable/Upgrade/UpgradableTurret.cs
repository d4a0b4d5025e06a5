/*
 * Upgradable asset with turret levels, under preferences key "turret".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/Turret")]
public class UpgradableTurret : UpgradableSO<TurretUpgradeData, TurretUpgradeDataWithPrice> {
  public override string preferencesKey { get; } = "turret";
}
