/*
 * Upgradable asset with nuke levels, under preferences key "nuke".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/Nuke")]
public class UpgradableNuke : UpgradableSO<NukeUpgradeData, NukeUpgradeDataWithPrice> {
  public override string preferencesKey { get; } = "nuke";
}
