/*
 * An abstract MonoBehaviour with no members, for subclasses to extend.
 */
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public abstract class CarPartInitializer : MonoBehaviour {}
}
