/*
 * Upgradable asset with car jump height levels, under preferences key "car-jump-height".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/CarJumpHeight")]
public class UpgradableCarJumpHeight : 
  UpgradableSO<CarJumpHeightUpgradeData, CarJumpHeightUpgradeDataWithPrice> {

  public override string preferencesKey { get; } = "car-jump-height";
}
