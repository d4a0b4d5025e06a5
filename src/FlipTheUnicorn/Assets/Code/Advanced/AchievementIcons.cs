/*
 * ScriptableObject asset holding the sprites used for achievements, with a lookup from achievement
 * type to sprite.
 */
using System;
using UnityEngine;

namespace Assets.Code.Advanced {
  public class AchievementIcons : ScriptableObject {
    public Sprite backFlip;
    public Sprite frontFlip;
    public Sprite star;
    public Sprite time;
    public Sprite levelFinished;
    public Sprite perfect;
    /// <summary>
    /// Only BACKFLIPS, FRONTFLIPS, STAR and TIME map to a sprite; any other type value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public Sprite iconByType(WorldBinding.AchievementType type) =>
      type == WorldBinding.AchievementType.BACKFLIPS ? this.backFlip :
      type == WorldBinding.AchievementType.FRONTFLIPS ? this.frontFlip :
      type == WorldBinding.AchievementType.STAR ? this.star :
      type == WorldBinding.AchievementType.TIME ? this.time :
      throw new ArgumentOutOfRangeException(nameof(type), type, null);
  }
}
