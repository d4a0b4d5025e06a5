// The game's base for the extra initializers a car part's sprites carry.
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public abstract class CarPartInitializer : MonoBehaviour {}
}
