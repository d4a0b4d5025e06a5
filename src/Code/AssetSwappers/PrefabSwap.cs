/*
 * Instantiates prefab-with-scale entries for this object's type. The entries come from the level
 * part's assetSwapPrefabsWithScale dictionary, and awake instantiates each element the base class
 * passes in under this transform.
 */
using System.Collections.Generic;
using Assets.Code;
using static Assets.Code.WorldBindingLevelPart;
using UnityEngine;

namespace Code.AssetSwappers {
  public class PrefabSwap
  : SwapBaseSimple<PrefabAndScaleArray, PrefabAndScale> {
    protected override IDictionary<string, PrefabAndScaleArray> extract(
      WorldBindingLevelPart lp
    ) => lp.assetSwapPrefabsWithScale;

    protected override PrefabAndScale[] extract(PrefabAndScaleArray arrayStruct) 
      => arrayStruct.array;

    protected override void awake(PrefabAndScale element) {
      element.instantiate(transform);
    }

    protected override string typeName => "PrefabSwap";
  }
}
