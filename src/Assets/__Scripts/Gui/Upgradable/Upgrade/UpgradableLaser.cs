/*
 * Upgradable asset with laser levels, under preferences key "laser".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/Laser")]
public class UpgradableLaser : UpgradableSO<LaserUpgradeData, LaserUpgradeDataWithPrice> {
  public override string preferencesKey { get; } = "laser";
}
