// The game's level coin options: how collected coins are added and what the level coins counter shows.
namespace Assets.Code.Currency {
  public enum CoinsCollectOptions { InstantlyAddedToPlayerCoins }
  public enum CoinsCounterOptions { ShowCoinsCollectedInLevel }
}
