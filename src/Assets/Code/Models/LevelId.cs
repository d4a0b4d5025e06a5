// The game's level identifiers: a level's number and the world it belongs to.
namespace Assets.Code.Models {
  public readonly record struct LevelNumber(int value) {
    public override string ToString() => value.ToString();
  }

  public readonly record struct LevelId(string world, LevelNumber level) {
    public static explicit operator LevelNumber(LevelId id) => id.level;
    public override string ToString() => $"{world} level {level}";
  }
}
