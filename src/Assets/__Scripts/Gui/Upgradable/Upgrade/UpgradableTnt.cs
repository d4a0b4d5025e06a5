/*
 * Upgradable asset with TNT levels, under preferences key "tnt".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/Tnt")]
public class UpgradableTnt : UpgradableSO<TntUpgradeData, TntUpgradeDataWithPrice> {
  public override string preferencesKey { get; } = "tnt";
}
