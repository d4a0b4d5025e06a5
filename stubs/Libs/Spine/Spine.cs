// Stand-in for the Spine runtime (Spine, Spine.Unity): skeletons, slots and their colours, animation tracks, atlas
// materials and material overrides are held as values; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine {
  public sealed class SlotData {
    public readonly string name;
    public SlotData(string name) { this.name = name; }
  }

  public sealed class Slot {
    public readonly SlotData data;
    public float r = 1, g = 1, b = 1, a = 1, r2, g2, b2;
    public Slot(SlotData data) { this.data = data; }
  }

  public sealed class Skeleton {
    public readonly List<Slot> slots;
    public Skeleton(IEnumerable<string> slotNames) { slots = slotNames.Select(n => new Slot(new SlotData(n))).ToList(); }
    public Slot FindSlot(string slotName) => slots.Find(s => s.data.name == slotName);
  }

  public sealed class TrackEntry {
    public readonly string animationName;
    public readonly bool loop;
    public float timeScaleMinimum;
    public TrackEntry(string animationName, bool loop) { this.animationName = animationName; this.loop = loop; }
  }

  public sealed class AnimationState {
    readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
    public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var e) ? e : null;
    /// <summary>
    /// Any animation name is stored without a lookup here, whereas Spine's
    /// AnimationState.SetAnimation throws when the skeleton data has no animation of that name.
    /// </summary>
    internal TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
      tracks[trackIndex] = new TrackEntry(animationName, loop);
    internal void ClearTrack(int trackIndex) => tracks.Remove(trackIndex);
  }

  public sealed class AtlasPage {
    public object rendererObject;
  }

  public sealed class Atlas {
    public readonly List<AtlasPage> pages;
    public Atlas(IEnumerable<Material> materials) {
      pages = materials.Select(m => new AtlasPage { rendererObject = m }).ToList();
    }
  }
}

namespace Spine.Unity {
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SpineAnimation : Attribute {
    public readonly string startsWith, dataField;
    public SpineAnimation(string startsWith = "", string dataField = "") {
      this.startsWith = startsWith;
      this.dataField = dataField;
    }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SpineSlot : Attribute {
    public readonly string startsWith, dataField;
    public SpineSlot(string startsWith = "", string dataField = "") {
      this.startsWith = startsWith;
      this.dataField = dataField;
    }
  }

  public class AtlasAsset : ScriptableObject {
    public Material[] materials = new Material[0];
    Atlas atlas;
    public Atlas GetAtlas() => atlas ??= new Atlas(materials);
  }

  public class SkeletonDataAsset : ScriptableObject {
    public AtlasAsset[] atlasAssets = new AtlasAsset[0];
    public string[] slotNames = new string[0];
  }

  public class SkeletonRenderer : MonoBehaviour {
    public SkeletonDataAsset skeletonDataAsset;
    public bool tintBlack;
    public readonly Dictionary<Material, Material> CustomMaterialOverride = new Dictionary<Material, Material>();
    Skeleton _skeleton;

    public Skeleton skeleton => _skeleton ??= skeletonDataAsset ? new Skeleton(skeletonDataAsset.slotNames) : null;

    public Material[] renderedMaterials { get; private set; } = new Material[0];

    public virtual void LateUpdate() {
      if (!skeletonDataAsset) return;
      renderedMaterials = skeletonDataAsset.atlasAssets
        .SelectMany(atlas => atlas.GetAtlas().pages)
        .Select(page => (Material) page.rendererObject)
        .Select(m => CustomMaterialOverride.TryGetValue(m, out var over) ? over : m)
        .ToArray();
    }
  }

  public class SkeletonAnimation : SkeletonRenderer {
    public float timeScale = 1;
    public bool loop = true;
    public readonly AnimationState state = new AnimationState();

    public string AnimationName {
      get => state.GetCurrent(0)?.animationName;
      set {
        if (value == AnimationName) return;
        if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
        else state.SetAnimation(0, value, loop);
      }
    }
  }
}
