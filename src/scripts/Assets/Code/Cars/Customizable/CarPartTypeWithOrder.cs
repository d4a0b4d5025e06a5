/*
 * Part type that adds an unsigned stacking position within the car.
 */
using AdvancedInspector;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public abstract class CarPartTypeWithOrder : CarPartType {
    [SerializeField, Help(HelpType.Info, "Defines a part order in a car, higher goes on top of a lower")]
    uint _partOrderInCar;

    public uint partOrderInCar => _partOrderInCar;
  }
}
