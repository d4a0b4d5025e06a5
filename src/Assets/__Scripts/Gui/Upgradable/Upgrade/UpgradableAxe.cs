/*
 * Upgradable asset with mining-speed levels, under preferences key "axe-mining-speed".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/Axe")]
public class UpgradableAxe : UpgradableSO<MiningSpeedData, MiningSpeedDataWithPrice> {
  public override string preferencesKey { get; } = "axe-mining-speed";
}
