/*
 * Asset holding the colors shown for upgrade levels and for the selected upgrade. The initializers
 * are defaults that each asset created from the menu can override in the inspector.
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Colors")]
  public class MinecraftColorsSO : ScriptableObject {
    [SerializeField] Color _selectedUpgrade = new Color32(182, 182, 182, 255);
    [SerializeField] Color _upgradeLevel0 = new Color32(69, 69, 69, 255);
    [SerializeField] Color _upgradeLevel1 = new Color32(65, 107, 0, 255);
    [SerializeField] Color _upgradeLevel2 = new Color32(0, 87, 132, 255);
    [SerializeField] Color _upgradeLevel3 = new Color32(108, 0, 131, 255);
    [SerializeField] Color _upgradeLevel4 = new Color32(174, 102, 0, 255);

    /// <summary>
    /// Levels 0 to 3 map to their own color and any higher level shares the top one, so level 7
    /// returns _upgradeLevel4.
    /// </summary>
    public Color upgradeColor(ushort level) {
      switch (level) {
        case 0: return _upgradeLevel0;
        case 1: return _upgradeLevel1;
        case 2: return _upgradeLevel2;
        case 3: return _upgradeLevel3;
        default: return _upgradeLevel4;
      }
    }

    public Color selectedUpgrade => _selectedUpgrade;
    public Color upgradeLevel0 => _upgradeLevel0;
    public Color upgradeLevel1 => _upgradeLevel1;
    public Color upgradeLevel2 => _upgradeLevel2;
    public Color upgradeLevel3 => _upgradeLevel3;
    public Color upgradeLevel4 => _upgradeLevel4;
  }
}
