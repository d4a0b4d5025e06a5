/*
 * Base for car visual animations: subclasses implement a menu update and an in-game update given
 * the car, optional audio, drive mode and last wheel collision.
 */
using Assets.Code.Cars.assets;
using com.tinylabproductions.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.CarVisuals {
  public abstract class CarAnimationBase : MonoBehaviour {
    public abstract void inMenuUpdate();
    public abstract void update(
      BaseCar car, Option<CarAudioPlayer> maybeCarAudio, BaseCar.DriveMode driveMode,
      int lastWheelCollision
    );
  }
}
