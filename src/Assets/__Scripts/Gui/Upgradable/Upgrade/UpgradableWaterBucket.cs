/*
 * Upgradable asset with mining-speed levels, under preferences key "water-bucket-mining-speed".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/WaterBucket")]
public class UpgradableWaterBucket : 
  UpgradableSO<MiningSpeedData, MiningSpeedDataWithPrice> {

  public override string preferencesKey { get; } = "water-bucket-mining-speed";
}
