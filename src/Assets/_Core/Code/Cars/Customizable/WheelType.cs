/*
 * Car part type for wheels, which can never be removed.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public sealed class WheelType : CarPartType {
    public override bool removable => false;
  }
}
