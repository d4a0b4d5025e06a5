/*
 * A byte-sized enum whose only value, Accessories, names a selection tab.
 */
namespace Assets.Code.data.items {
  public enum CarPartSelectionTab : byte { Accessories }
}
