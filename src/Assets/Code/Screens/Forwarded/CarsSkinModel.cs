/*
 * Declares an empty class with no state or behaviour.
 */
namespace CarMigration {
  public class CarsSkinModel {}
}
