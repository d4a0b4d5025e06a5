// The game's car skin model, the item of LevelFinishedScreenBase's selectNewCar stream.
namespace CarMigration {
  public class CarsSkinModel {}
}
