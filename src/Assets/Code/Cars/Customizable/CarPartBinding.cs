/*
 * A ScriptableObject base for a customizable car part. It ties a byte-array GUID to lazily built
 * loaders for the part's sprite assets and an optional UI-override sprite asset. It also holds a
 * coin price multiplier and a flattened color list. Both loaders use the GUID string as the asset
 * key under generated-resource folders. They are created only on first access, so the GUID is read
 * after the serialized data is filled in.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using AdvancedInspector;
using com.tinylabproductions.TLPGame;
using com.tinylabproductions.TLPLib.Logger;
using com.tinylabproductions.TLPLib.ResourceReference;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.unity_serialization;
using com.tinylabproductions.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Cars.Customizable {

  public abstract class CarPartBinding : ScriptableObject {
    #region Serialized data
    /// <summary>
    /// A Guid is rebuilt from these bytes on each read, and a null or non-16-byte array makes that
    /// throw.
    /// </summary>
    [NotNull, HideInInspector, UniqueGuid, SerializeField] byte[] _guid;
    [UsedImplicitly, AdvancedInspector.Inspect]
    public Guid guid { get { return new Guid(_guid); } }

    [Serializable]
    public class UIOverrideData {
      [SerializeField, HideInInspector]
      byte[] _guid;

      [AdvancedInspector.Inspect, UsedImplicitly]
      public Guid guid { get { return new Guid(_guid); } }

      readonly LazyVal<IAssetLoader<CarPartSpritesUIOverride>> lazyLoader;
      public IAssetLoader<CarPartSpritesUIOverride> loader { get { return lazyLoader.strict; } }

      UIOverrideData() {
        // Deferred because Unity runs the constructor before it deserializes _guid.
        lazyLoader = F.lazy(() => {
          try {
            var g = new Guid(_guid);
            return new AssetLoader<CarPartSpritesUIOverrideReference>(
              g.ToString(), "CarPartsUIOverride",
              BuildPaths.GENERATED_RESOURCES_DIR / "CarPartsUIOverride"
            ).map(a => a.reference);
          }
          catch (Exception e) {
            Log.d.error("Error while setting up UIOverrideData loader " + e);
            // In play mode the error propagates; in the editor it is only logged, and loader then
            // returns null.
            if (Application.isPlaying) throw;
            return null;
          }
        });
      }
    }
    #endregion

    [Serializable] class UnityOptionUIOverrideData : UnityOption<UIOverrideData> {}
    [SerializeField, NotNull] UnityOptionUIOverrideData _uiOverride;
    public Option<UIOverrideData> uiOverride {
      get { return _uiOverride; }
    }

    public abstract CarPartType type { get; }

    readonly LazyVal<IAssetLoader<CarPartSprites>> partLoaderLazy;
    public IAssetLoader<CarPartSprites> partLoader { get { return partLoaderLazy.strict; } }

    [SerializeField, AdvancedInspector.Help(AdvancedInspector.HelpType.Info, "Price multiplier when purchasing part with coins"),
     FormerlySerializedAs("_basePriceMultiplier")]
    float _coinPriceMultiplier = 1f;
    public float coinPriceMultiplier { get { return _coinPriceMultiplier; } }

    [SerializeField, NotNull]
    ColorPalette[] _colorPalettes = F.emptyArray<ColorPalette>();

    [SerializeField, NotNull]
    ColorData[] _additionalColors = F.emptyArray<ColorData>();

    public ImmutableList<ColorData> allColors {
      // Palette colors come first in array order, then the additional colors, with duplicates
      // kept. For example, palettes of 3 and 2 colors plus 1 additional color give 6 entries,
      // rebuilt on every read.
      get { return _colorPalettes.SelectMany(a => a.colors.a).Concat(_additionalColors).ToImmutableList();  }
    }

    protected CarPartBinding() {
      partLoaderLazy = F.lazy<IAssetLoader<CarPartSprites>>(() =>
        new AssetLoader<CarPartSpritesReference>(guid.ToString(), "CarParts", BuildPaths.GENERATED_RESOURCES_DIR / "CarParts").
        map(a => a.reference)
      );
    }
  }
}
