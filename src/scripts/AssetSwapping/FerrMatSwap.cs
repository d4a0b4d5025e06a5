/*
 * Picks one terrain material from the current level part's swap table and forces it onto the
 * Ferr2D path terrain on the same object when the object wakes.
 */
using Assets.Code;
using com.tinylabproductions.TLPLib.Extensions;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.AssetSwappers {
  [RequireComponent(typeof(Ferr2DT_PathTerrain))]
  public class FerrMatSwap : SwapBaseSimple<WorldBindingLevelPart.Ferr2DMatArray, Ferr2DT_TerrainMaterial> {
    protected override System.Collections.Generic.IDictionary<string, WorldBindingLevelPart.Ferr2DMatArray> extract(
      WorldBindingLevelPart lp
    ) => lp.assetSwapFerrMat;

    /// <summary>
    /// Unwraps the serialized array wrapper so the base class can pick a random entry from it.
    /// </summary>
    protected override Ferr2DT_TerrainMaterial[] extract(WorldBindingLevelPart.Ferr2DMatArray arrayStruct) =>
      arrayStruct.array;

    protected override void awake(Ferr2DT_TerrainMaterial element) {
      // RequireComponent on the class keeps this lookup from returning nothing.
      GetComponent<Ferr2DT_PathTerrain>().ForceMaterial(element, false, false);
    }

    protected override string typeName => nameof(FerrMatSwap);
  }
}
