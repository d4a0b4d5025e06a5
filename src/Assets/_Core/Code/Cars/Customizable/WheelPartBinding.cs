/*
 * Binds a part to a WheelType and exposes it both as that specific type and as a general
 * CarPartType.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class WheelPartBinding : CarPartBinding {
    [NotNull, SerializeField] WheelType _type;

    public WheelType specificType => _type;
    public override CarPartType type => specificType;
  }
}
