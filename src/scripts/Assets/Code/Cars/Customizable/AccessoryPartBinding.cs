/*
 * A car part binding whose type is a serialized removable part type; by default it reports no
 * character part, and subclasses can override that.
 */
using com.tinylabproductions.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class AccessoryPartBinding : CarPartBinding {
    [NotNull, SerializeField] RemovableCarPartType _type;

    public override CarPartType type => _type;
    public virtual Option<CharacterPartBinding> asCharacter => Option<CharacterPartBinding>.None;
  }
}
