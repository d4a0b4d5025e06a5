/*
 * MonoBehaviour with no members of its own; it can only be attached to a game object.
 */
using UnityEngine;

namespace Assets.Code.Advanced {

  public class AchievementStar : MonoBehaviour {

  }
}
