/*
 * Upgradable asset with item bomb levels, under preferences key "lava-bomb".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/LavaBomb")]
public class UpgradableLavaBomb : 
  UpgradableSO<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice> {

  public override string preferencesKey { get; } = "lava-bomb";
}
