/*
 * Upgradable asset with mining-speed levels, under preferences key "shovel-mining-speed".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/Shovel")]
public class UpgradableShovel : UpgradableSO<MiningSpeedData, MiningSpeedDataWithPrice> {
  public override string preferencesKey { get; } = "shovel-mining-speed";
}
