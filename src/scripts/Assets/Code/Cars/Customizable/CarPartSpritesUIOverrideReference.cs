/*
 * Serializable reference that resolves to a CarPartSpritesUIOverride resource.
 */
using com.tinylabproductions.TLPLib.ResourceReference;

namespace Assets.Code.Cars.Customizable {
  public class CarPartSpritesUIOverrideReference : ResourceReference<CarPartSpritesUIOverride> { }
}
