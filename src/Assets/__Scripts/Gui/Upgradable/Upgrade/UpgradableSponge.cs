/*
 * Upgradable asset with sponge levels, under preferences key "sponge".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/Sponge")]
public class UpgradableSponge : UpgradableSO<SpongeUpgradeData, SpongeUpgradeDataWithPrice> {
  public override string preferencesKey { get; } = "sponge";
}
