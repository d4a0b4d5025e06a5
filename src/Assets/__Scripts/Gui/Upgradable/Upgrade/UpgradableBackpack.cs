/*
 * Upgradable asset with backpack levels, under preferences key "backpack".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/Backpack")]
public class UpgradableBackpack : 
  UpgradableSO<BackpackUpgradeData, BackpackUpgradeDataWithPrice> {
  public override string preferencesKey { get; } = "backpack";
}
