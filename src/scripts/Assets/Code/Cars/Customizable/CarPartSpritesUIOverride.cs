/*
 * Adds nothing to CarPartSpritesBase, but gives references a distinct type to target.
 */
namespace Assets.Code.Cars.Customizable {
  public class CarPartSpritesUIOverride : CarPartSpritesBase { }
}
