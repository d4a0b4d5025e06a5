/*
 * Upgradable asset with mining-speed levels, under preferences key "pickaxe-mining-speed".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/Pickaxe")]
public class UpgradablePickaxe : UpgradableSO<MiningSpeedData, MiningSpeedDataWithPrice> {
  public override string preferencesKey { get; } = "pickaxe-mining-speed";
}
