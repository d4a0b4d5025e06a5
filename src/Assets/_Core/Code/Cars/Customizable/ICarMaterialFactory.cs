/*
 * Interface that supplies a Spine material and materials for given color data.
 */
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public interface ICarMaterialFactory {
    Material spineMaterial { get; }
    Material getMaterial(MaterialColorData colorData);
  }
}
