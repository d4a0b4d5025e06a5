/*
 * Swaps this object's visuals by type, where a type may be a key of either the sprite or the
 * prefab dictionary. A prefab entry wins: the sprite renderer is hidden and a random prefab is
 * instantiated. Otherwise a random sprite is assigned, or a missing type is logged.
 */
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using Assets.Code;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Logger;
using UnityEngine;

namespace Code.AssetSwappers {
  [RequireComponent(typeof(SpriteRenderer))]
  public class SpriteSwap : SwapBase, IInspectorRunning {
    protected override List<string> getPossibleTypes(WorldBindingLevelPart lp) => 
      lp.assetSwapSprites.Keys.Concat(lp.assetSwapPrefabsWithScale.Keys).ToList();

    protected override void awake(WorldBindingLevelPart lp) {
      var spriteRenderer = GetComponent<SpriteRenderer>();
      
      if (lp.assetSwapPrefabsWithScale.TryGetValue(type, out var prefabArray)) {
        spriteRenderer.enabled = false;
        prefabArray.array.random().get.instantiate(transform);
      }
      else {
        if (lp.assetSwapSprites.TryGetValue(type, out var spriteArray))
          spriteRenderer.sprite = spriteArray.array.random().get;
        else
          Log.d.error($"[{typeName}] Type \"{type}\" is empty");
      }
    }

    protected override string typeName => "SpriteSwap";

    /// <summary>
    /// These empty IInspectorRunning hooks draw nothing in the header or footer.
    /// </summary>
    public void OnHeaderGUI() { }

    public void OnFooterGUI() { }
  }
}
