/*
 * Immutable result of a finished level: the common part holds whether it was won, and the
 * normal-mode data wraps it.
 */
namespace Assets.Code.GameType {
  public class LevelCompletedCommonData {
    public readonly bool levelWon;
    public LevelCompletedCommonData(bool levelWon) { this.levelWon = levelWon; }
  }

  public class LevelCompletedNormalData {
    public readonly LevelCompletedCommonData commonData;
    public LevelCompletedNormalData(LevelCompletedCommonData commonData) { this.commonData = commonData; }
  }
}
