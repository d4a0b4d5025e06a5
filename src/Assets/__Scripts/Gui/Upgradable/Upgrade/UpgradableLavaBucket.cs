/*
 * Upgradable asset with mining-speed levels, under preferences key "lava-bucket-mining-speed".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/LavaBucket")]
public class UpgradableLavaBucket : 
  UpgradableSO<MiningSpeedData, MiningSpeedDataWithPrice> {

  public override string preferencesKey { get; } = "lava-bucket-mining-speed";
}
