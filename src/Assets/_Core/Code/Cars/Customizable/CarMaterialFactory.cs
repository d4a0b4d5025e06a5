using System.Collections.Generic;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class CarMaterialFactory : ScriptableObject, ICarMaterialFactory {
    [NotNull, SerializeField] Shader spriteShader, spineShader;
    /// <summary>
    /// Static, so the cache is shared by every factory instance. It is keyed by color data instance
    /// plus shader, and entries are never removed.
    /// </summary>
    static readonly Dictionary<Tpl<MaterialColorData, Shader>, Material> cache = 
      new Dictionary<Tpl<MaterialColorData, Shader>, Material>();

    readonly LazyVal<Material> _spineMaterial;
    /// All parts of the car must share same material so spine can use earlyBatching. It itself 
    /// can't tell which materials are really same, until you are supplying exactly the same 
    /// material instances;
    [PublicAPI]
    public Material spineMaterial => _spineMaterial.strict;

    public CarMaterialFactory() {
      // Lazy, because serialized fields like spineShader are not yet assigned while the
      // constructor runs.
      _spineMaterial = F.lazy(() => new Material(spineShader));
    }

    /// <summary>
    /// Always uses spriteShader. spineShader only feeds spineMaterial.
    /// </summary>
    public Material getMaterial(MaterialColorData colorData) =>
      cache.getOrUpdate(F.t(colorData, spriteShader), () => createMaterial(spriteShader, colorData));

    public static Material createMaterial(Shader shader, MaterialColorData colorData) {
      var material = new Material(shader);
      // The property names must match the shader: overlay goes to "_Color" and multiply to
      // "_Color2".
      material.SetColor("_Color", colorData.overlay);
      material.SetColor("_Color2", colorData.multiply);
      return material;
    }
  }
}
