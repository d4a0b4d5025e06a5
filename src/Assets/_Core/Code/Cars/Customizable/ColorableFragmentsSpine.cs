/*
 * Recolors a Spine skeleton's slots for a car paint. Slots listed as primary or secondary
 * fragments receive the matching overlay and multiply colors, and every other slot is reset to
 * clear and white. It then replaces the renderer's material overrides with copies of the factory's
 * spine material, one for each distinct atlas page material, and each copy keeps its page's
 * texture. Start puts the renderer into two-color mode, and because the class runs in edit mode
 * this also happens in the editor. All of the work in setColors is deferred to the next frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Code.Extensions;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Extensions;
using JetBrains.Annotations;
using Spine;
using Spine.Unity;
using UnityEngine;
using AdvancedInspector;
using System.Collections.Immutable;
using com.tinylabproductions.TLPLib.Concurrent;

namespace Assets.Code.Cars.Customizable {
  [ExecuteInEditMode]
  public class ColorableFragmentsSpine : MonoBehaviour, IMB_Start {
    [NotNull, SerializeField] SkeletonRenderer skeletonRenderer;
    [ExpandableAttribute(AlwaysExpanded = true), SerializeField]
    SpineFragment[] primaryColorFragments;

    [ExpandableAttribute(AlwaysExpanded = true), SerializeField]
    SpineFragment[] secondaryColorFragments;

    public void Start() => 
      Assets.Code.Spine.Spine2ColorHelper.set2ColorsMode(skeletonRenderer);

    public void setColors(
      MaterialColorData primaryColor, MaterialColorData secondaryColor, 
      ICarMaterialFactory materialFactory
    ) {
      // Nothing changes during the call itself; the closure keeps the given colors and factory
      // until it runs.
      ASync.NextFrame(() => {
        setColorToFragments(primaryColor, primaryColorFragments);
        setColorToFragments(secondaryColor, secondaryColorFragments);
        var allColoredFragments = primaryColorFragments.Concat(secondaryColorFragments);
        setDefaultColorlToUncoloredSprites(allColoredFragments);

        var originalMaterials = skeletonRenderer
          .skeletonDataAsset.atlasAssets
          .SelectMany(atlas => atlas.GetAtlas().pages)
          .Select(page => (Material) page.rendererObject)
          .Distinct();

        // Destroying the previous overrides before clearing them keeps repeated calls from piling
        // up instantiated materials.
        foreach (var material in skeletonRenderer.CustomMaterialOverride.Values) Destroy(material);
        skeletonRenderer.CustomMaterialOverride.Clear();
        skeletonRenderer.CustomMaterialOverride.addAll(
          originalMaterials.Select(originalMaterial => {
            // Each copy takes its atlas page's texture, so pages with different textures get
            // separate materials.
            var shadedMaterial = Instantiate(materialFactory.spineMaterial);
            shadedMaterial.mainTexture = originalMaterial.mainTexture;
            return new KeyValuePair<Material, Material>(originalMaterial, shadedMaterial);
          })
        );
        // Calling LateUpdate directly refreshes the renderer with the new overrides at once
        // instead of waiting for its own update.
        skeletonRenderer.LateUpdate();
      });
    }

    void setColorToFragments(MaterialColorData colorData, SpineFragment[] fragments) {
      foreach (var fragment in fragments) {
        var skeleton = skeletonRenderer.skeleton;
        // Without a skeleton, the fragments are skipped and no slot is colored.
        if (skeleton != null) {
          var slot = skeleton.FindSlot(fragment.targetSlot);
          colorSlot(slot, colorData.overlay, colorData.multiply);
        }
      }
    }

    void setDefaultColorlToUncoloredSprites(IEnumerable<SpineFragment> coloredFragments) {
      // Slots are matched by their data name against each fragment's targetSlot.
      var coloredFragmentNames = coloredFragments.Select(it => it.targetSlot).ToImmutableArray();
      foreach (var slot in skeletonRenderer.skeleton.slots) {
        if (!coloredFragmentNames.Contains(slot.data.name)) {
          colorSlot(slot, Color.clear, Color.white);
        }
      }
    }

    static void colorSlot(Slot slot, Color overlay, Color multiply) =>
      slot.Set2Colors(overlay, multiply);

    public SpineFragment[] primaryColorFragments_ => primaryColorFragments;
    public SpineFragment[] secondaryColorFragments_ => secondaryColorFragments;

    [Serializable]
    public struct SpineFragment {
      [SpineSlot("", "")]
      public string targetSlot;
    }
  }
}
