/*
 * Upgradable asset with car speed levels, under preferences key "car-speed".
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Minecraft/Upgradable/CarSpeed")]
public class UpgradableCarSpeed : 
  UpgradableSO<CarSpeedUpgradeData, CarSpeedUpgradeDataWithPrice> {

  public override string preferencesKey { get; } = "car-speed";
}
