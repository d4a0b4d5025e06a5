/*
 * Adds two wheel bodies to the base car. In init, each wheel's collision enter and stay stream is
 * subscribed so that any wheel contact refreshes lastWheelCollision, which feeds the base class's
 * in-air check.
 */
using Assets.Code.Utils;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code {
  public abstract class BaseCarWithWheels : BaseCar {
    [SerializeField, NotNull] Rigidbody2D _leftWheel, _rightWheel;

    public Rigidbody2D leftWheel => _leftWheel;

    public override void init(
      bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData
    ) {
      foreach (var wheel in new[] { _leftWheel, _rightWheel })
        wheel.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay
          .subscribe(gameObject, _ => lastWheelCollision = Time.time);
      base.init(realPlayer, startingHealth, carInitData);
    }
  }
}
