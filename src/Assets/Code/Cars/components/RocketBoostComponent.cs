using System;
using System.Collections;
using AdvancedInspector;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Tween.fun_tween.serialization.manager;
using Assets.modules.module_sounds;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.components {
  /// <summary>
  /// Runs a timed rocket boost as a coroutine: it swaps colliders and effects on, steers the car
  /// along the terrain each physics step, then restores the regular state.
  /// </summary>
  public class RocketBoostComponent : MonoBehaviour, IMB_FixedUpdate {
    [NotNull, SerializeField] BaseCar car;
    /// <summary>
    /// One static instance is reused by every yield, so the coroutine does not allocate a new
    /// instruction per step.
    /// </summary>
    static readonly WaitForFixedUpdate waitFixed = new WaitForFixedUpdate();
    [NotNull, SerializeField] ContinuousSoundPlayer _rocketSound;
    [NotNull, SerializeField] float _rocketDuration;
    [NotNull, SerializeField] float _rocketSpeed;
    [NotNull, SerializeField] float _rocketCooldown;

    [Help(HelpType.Info, "These will be turned off when in rocket mode.")]
    [NotNull, SerializeField] Collider2D[] _regularModeColliders = F.emptyArray<Collider2D>();
    [Help(HelpType.Info, "These will be turned on when in rocket mode.")]
    [NotNull, SerializeField] Collider2D[] _rocketModeColliders = F.emptyArray<Collider2D>();
    [NotNull, SerializeField] FunTweenManager _rocketAppearanceAnimation;
    [NotNull, SerializeField] ParticleSystem[] _rocketParticles = F.emptyArray<ParticleSystem>();
    /// <summary>
    /// FixedUpdate forwards to this event; rocketRoutine subscribes its steering only while the
    /// boost lasts.
    /// </summary>
    event Action onFixedUpdate;

    public float rocketCooldown => _rocketCooldown;

    public void FixedUpdate() => onFixedUpdate?.Invoke();

    public IEnumerator rocketRoutine() {
      // Each child body gets the same velocity below, so the car's parts move together.
      var carBodys = car.GetComponentsInChildren<Rigidbody2D>();
      _rocketSound.playWithTarget(car.gameObject);
      foreach (var collider in _regularModeColliders) collider.enabled = false;
      foreach (var collider in _rocketModeColliders) collider.enabled = true;
      foreach (var particle in _rocketParticles) particle.setEmissionEnabled(true);
      _rocketAppearanceAnimation.manager.play();
      // The duration timer starts only after this first physics step.
      yield return waitFixed;
      var end = Time.time + _rocketDuration;
      // With rotation frozen, physics no longer turns the body, and RocketFixedUpdate sets the
      // angle itself.
      car.body.freezeRotation = true;
      var currentRocketDirection = 0f;

      void RocketFixedUpdate() {
        // With no terrain ahead, the target stays 0 degrees, which is level flight to the right.
        var targetDirection = 0f;
        var position = car.body.position;
        // The global trigger setting is saved and restored so only this raycast ignores triggers.
        var queriesHitTriggers = Physics2D.queriesHitTriggers;
        Physics2D.queriesHitTriggers = false;
        var hit = Physics2D.Raycast(position, Vector2.right, 10f, unity_setting_handles.Layers.Terrain.mask);
        Physics2D.queriesHitTriggers = queriesHitTriggers;
        if (hit.collider) {
          Debug.DrawLine(position, hit.point);
          var normal = hit.normal;
          // The tangent is picked so its x is never negative, so it points rightward: normal
          // (-0.6, 0.8) gives tangent (0.8, 0.6), about 36.9 degrees, and normal (0, -1) gives (1,
          // 0).
          var tangent = normal.y < 0f ? new Vector2(-normal.y, normal.x) : new Vector2(normal.y, -normal.x);
          targetDirection = Mathf.Atan2(tangent.y, tangent.x) * Mathf.Rad2Deg;
        }

        // LerpAngle takes the shortest way around 360. At a 0.02 step, each call closes 20% of the
        // remaining gap.
        currentRocketDirection = Mathf.LerpAngle(currentRocketDirection, targetDirection, Time.fixedDeltaTime * 10f);
        car.body.rotation = currentRocketDirection;
        var direction = new Vector2(Mathf.Cos(currentRocketDirection * Mathf.Deg2Rad), Mathf.Sin(currentRocketDirection * Mathf.Deg2Rad));
        // The velocity is overwritten every step, so gravity and collisions cannot slow the boost.
        foreach (var body in carBodys) body.velocity = direction*_rocketSpeed;
      }

      onFixedUpdate += RocketFixedUpdate;
      while (Time.time < end) yield return waitFixed;
      // The handler is removed before rotation is unfrozen, so no steering runs after the boost
      // ends.
      onFixedUpdate -= RocketFixedUpdate;
      car.body.freezeRotation = false;

      // These lines undo the setup steps from the start of the routine.
      foreach (var collider in _regularModeColliders) collider.enabled = true;
      foreach (var collider in _rocketModeColliders) collider.enabled = false;
      foreach (var particle in _rocketParticles) particle.setEmissionEnabled(false);
      _rocketSound.fadeOut();
      _rocketAppearanceAnimation.manager.play(false);
    }
  }
}
