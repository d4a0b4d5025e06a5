/*
 * Upgradable asset with item bomb levels, under preferences key "water-bomb".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/WaterBomb")]
public class UpgradableWaterBomb : 
  UpgradableSO<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice> {

  public override string preferencesKey { get; } = "water-bomb";
}
