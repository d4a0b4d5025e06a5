// The game's source of car materials: one material per colour, and the material the Spine parts share.
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public interface ICarMaterialFactory {
    Material spineMaterial { get; }
    Material getMaterial(MaterialColorData colorData);
  }
}
