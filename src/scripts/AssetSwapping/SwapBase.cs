/*
 * Provides the shared wake-up flow for components that replace an asset with one chosen from the
 * current level part. SwapBase reads the level part from Level.instance in Awake and logs an error
 * if there is none. SwapBaseSimple then looks up the serialized type key in a dictionary that the
 * subclass supplies, unwraps the array stored there and hands one random element to the subclass.
 * A missing key or an empty array is logged as an error rather than thrown.
 */
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using Assets.Code;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Logger;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using static com.tinylabproductions.TLPLib.Logger.Log;

namespace Code.AssetSwappers {
  public abstract class SwapBaseSimple<ElementArrayStruct, Element> : SwapBase {
    protected abstract IDictionary<string, ElementArrayStruct> extract(WorldBindingLevelPart lp);
    protected abstract Element[] extract(ElementArrayStruct arrayStruct);
    protected abstract void awake(Element element);
    
    protected override void awake(WorldBindingLevelPart lp) {
      if (extract(lp).TryGetValue(type, out var arrayStruct)) {
        var arr = extract(arrayStruct);
        if (arr.random().valueOut(out var element))
          awake(element);
        else d.error($"[{typeName}] Type \"{type}\" is empty");
      }
      else d.error($"[{typeName}] Type \"{type}\" does not exist in current Level Part");
    }

    /// <summary>
    /// Returns the keys of the same dictionary that awake looks up, which are the type values that
    /// awake can find.
    /// </summary>
    protected override List<string> getPossibleTypes(WorldBindingLevelPart lp) =>
      extract(lp).Keys.ToList();
  }

  public abstract class SwapBase : MonoBehaviour, IMB_Awake {
    [SerializeField, FormerlySerializedAs("type")] string _type;
    
    [UsedImplicitly, Inspect, ReadOnly]
    string actualType => type;

    protected abstract List<string> getPossibleTypes(WorldBindingLevelPart lp);
    protected abstract void awake(WorldBindingLevelPart lp);
    protected abstract string typeName { get; }

    public void Awake() {
      var lp = Level.instance.worldBindingLp;
      if (!lp)
        d.error($"[{typeName}] Level Part not found");
      else
        awake(lp);
    }

    public string type => _type;
  }
}
