/*
 * Accessory binding that reports itself as a character and adds a scale multiplier for open cars.
 */
using AdvancedInspector;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class CharacterPartBinding : AccessoryPartBinding {
    const string GROUP_SCALE_MULTIPLIERS = "Scale Multipliers";

    public override Option<CharacterPartBinding> asCharacter { get; }

    [Descriptor(Name = "Open cars")]
    [SerializeField, Group(GROUP_SCALE_MULTIPLIERS)] float _scaleMultiplierForOpenCars = 1;

    /// <summary>
    /// Setting asCharacter to Some(this) lets code holding the base type reach this class without a
    /// cast.
    /// </summary>
    CharacterPartBinding() {
      asCharacter = F.some(this);
    }

    public float scaleMultiplierForOpenCars => _scaleMultiplierForOpenCars;
  }
}
