/*
 * Defines car paint options as assets. Each ColorData has a unique serialized GUID and a coin
 * price multiplier, and it applies itself to a car part's sprites using materials from an
 * ICarMaterialFactory. DoubleColorData paints primary and secondary fragments with separate
 * colors, while SingleColorData uses one color for both. The palettes group these assets and
 * expose them as a non-empty ColorData array. MaterialColorData holds the overlay and multiply
 * color pair that the factory turns into a material.
 */
using System;
using com.tinylabproductions.TLPLib.Collection;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Logger;
using com.tinylabproductions.TLPLib.unity_serialization;
using com.tinylabproductions.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public abstract class ColorData : ScriptableObject {
    [UniqueGuid]
    [NonEmpty]
    [SerializeField, HideInInspector]
    byte[] _guid;

    [UsedImplicitly, AdvancedInspector.Inspect]
    public Guid guid => new Guid(_guid);
    public ulong guidAsULong => _guid.guidAsULong();

    public abstract void applyTo(
      CarPartSpritesBase sprites, ICarMaterialFactory materialFactory
    );

    public float coinPriceMultiplier => _coinPriceMultiplier;
    /// <summary>
    /// Defaults to 1 when an asset does not set it.
    /// </summary>
    [SerializeField] float _coinPriceMultiplier = 1;
  }

  [System.Serializable]
  public class UnityOptionColorData : UnityOption<ColorData> {
    public UnityOptionColorData(Option<ColorData> value) : base(value) { }
  }

  public abstract class ColorPalette : ScriptableObject {
    public abstract NonEmpty<ColorData[]> colors { get; }
  }

  [Serializable]
  public class MaterialColorData {
    [SerializeField] Color _overlay;
    [SerializeField] Color _multiply;

    public Color overlay => _overlay;
    public Color multiply => _multiply;
  }

  public sealed class DoubleColorData : ColorData {
    [SerializeField] MaterialColorData _primaryColor;
    [SerializeField] MaterialColorData _secondaryColor;

    public MaterialColorData primaryColor => _primaryColor;
    public MaterialColorData secondaryColor => _secondaryColor;

    /// <summary>
    /// Spine fragments receive the raw color data and the factory rather than a ready material, so
    /// they build their own materials.
    /// </summary>
    public override void applyTo(CarPartSpritesBase sprites, ICarMaterialFactory materialFactory) {
      // Create two materials from 2 colors
      var primaryMaterial = materialFactory.getMaterial(_primaryColor);
      var secondaryMaterial = materialFactory.getMaterial(_secondaryColor);

      // Apply the materials on all the sprites
      foreach (var sprite in sprites.primaryColorFragments) sprite.material = primaryMaterial;
      foreach (var sprite in sprites.secondaryColorFragments) sprite.material = secondaryMaterial;
      foreach (var sprite in sprites.spineFragments) 
        sprite.setColors(_primaryColor, _secondaryColor, materialFactory);
    }
  }

  public sealed class SingleColorData : ColorData {
    [SerializeField] MaterialColorData _color;

    public MaterialColorData color => _color;

    /// <summary>
    /// Passing the same color as both primary and secondary makes spine fragments use one color
    /// throughout.
    /// </summary>
    public override void applyTo(CarPartSpritesBase sprites, ICarMaterialFactory materialFactory) {
      // Create one material from the color
      var material = materialFactory.getMaterial(_color);

      // Apply the material on all the sprites
      foreach (var sprite in sprites.primaryColorFragments) sprite.material = material;
      foreach (var sprite in sprites.secondaryColorFragments) sprite.material = material;
      foreach (var sprite in sprites.spineFragments)
        sprite.setColors(_color, _color, materialFactory);
    }
  }

  public class DoubleColorPalette : ColorPalette {
    [SerializeField, NonEmpty] DoubleColorData[] _colors;
    /// <summary>
    /// Unwraps with .get, so it depends on the [NonEmpty] validation keeping the serialized array
    /// non-empty.
    /// </summary>
    public override NonEmpty<ColorData[]> colors => _colors.toNonEmpty<ColorData>().get;
  }

  public class SingleColorPalette : ColorPalette {
    [SerializeField, NonEmpty] SingleColorData[] _colors;
    public override NonEmpty<ColorData[]> colors => _colors.toNonEmpty<ColorData>().get;
  }
}
