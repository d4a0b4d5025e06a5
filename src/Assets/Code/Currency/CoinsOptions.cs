/*
 * Two single-value option enums for coin collection and the coin counter.
 */
namespace Assets.Code.Currency {
  public enum CoinsCollectOptions { InstantlyAddedToPlayerCoins }
  public enum CoinsCounterOptions { ShowCoinsCollectedInLevel }
}
