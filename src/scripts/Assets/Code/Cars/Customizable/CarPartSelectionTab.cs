// The game's customization screen tabs a car part type is shown in.
namespace Assets.Code.data.items {
  public enum CarPartSelectionTab : byte { Accessories }
}
