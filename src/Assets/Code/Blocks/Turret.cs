/*
 * Places a time-limited turret that aims at and fires on enemies inside its circular trigger
 * range. When placed, invokeOnPlaced sizes the range from the current turret upgrade level,
 * schedules the shrink tween and the destruction, and creates a PlacedTurret. PlacedTurret hooks
 * into the turret's Unity callbacks through private events. It keeps the set of enemies in range
 * and one current target. Choosing a target starts a repeating shot timer, losing the last target
 * stops the timer and replays the reset tween, and each frame the barrel turns toward the current
 * target.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.tinylabproductions.TLPLib.Components.dispose;
using com.tinylabproductions.TLPLib.Components.Forwarders;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using unity_setting_handles;
using Random = UnityEngine.Random;

namespace Code.Blocks {
  public class Turret : Block, IMB_Update, IMB_OnTriggerEnter2D, IMB_OnTriggerExit2D {
    [NotNull] [SerializeField] private Transform rotationParent;
    [SerializeField] [CreateDerived] private CodeEvent[] onShotEvt;
    [NotNull] [SerializeField] private GameObject projectile;
    [NotNull] [SerializeField] private CircleCollider2D rangeCollider;
    [NotNull] [SerializeField] private Transform shootPosition;
    [NotNull] [SerializeField] private DG.Tweening.DOTweenAnimation resetPosition;
    [NotNull] [SerializeField] private DG.Tweening.DOTweenAnimation endScaleTween;

    public override void invokeOnPlaced(BlockGridManager gridManager, MinecraftUpgradables.MinecraftUpgradeModels models) {
      base.invokeOnPlaced(gridManager, models);

      var turretSettings = models.turret.currentLevel.value.data;
      rangeCollider.radius = turretSettings.range;
      // The object lives for the configured duration plus the end scale tween's length, so the
      // shrink tween started at the same delay below has time to finish before destruction.
      Destroy(gameObject, turretSettings.duration.seconds + endScaleTween.duration);
      ASync.WithDelay(turretSettings.duration, () => endScaleTween.DOPlay(), this);

      // Nothing holds this PlacedTurret except the handlers it adds to this turret's events.
      new PlacedTurret(this, turretSettings.fireRate).forSideEffects();
    }

    /// <summary>
    /// Unity callbacks are relayed through these events so PlacedTurret can react to them without
    /// being a component itself.
    /// </summary>
    private event Action onUpdate;
    public void Update() => onUpdate?.Invoke();

    private event Action onDisable;
    public override void OnDisable() {
      onDisable?.Invoke();
      base.OnDisable();
    }

    private event Act<Collider2D> onTriggerEnter2D;
    public void OnTriggerEnter2D(Collider2D collision) => onTriggerEnter2D?.Invoke(collision);

    private event Act<Collider2D> onTriggerExit2D;
    public void OnTriggerExit2D(Collider2D collision) => onTriggerExit2D?.Invoke(collision);

    /// <summary>
    /// Mirrors the turret around the Y axis instead of letting it roll past 90 degrees. Example: a
    /// target straight to the right gives dir pointing left and an angle of 180, so yRot stays 0
    /// and rotation becomes 0; a target to the left gives an angle of 0, so yRot is 180 and
    /// rotation is 0.
    /// </summary>
    private void lookAt(Vector3 pos) {
      var dir = rotationParent.position - pos;
      var rotation = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
      var yRot = 180;

      // Flip shoot direction
      if (rotation <= -90 || rotation >= 90) yRot = 0;

      if (rotation >= -90 && rotation <= 90) rotation *= -1;
      else rotation -= 180;

      rotationParent.rotation = Quaternion.Euler(0, yRot, rotation);
    }

    private void shoot() {
      // The shot timer can still fire after the turret is destroyed, and Unity's overloaded bool
      // check skips shooting in that case.
      if (this) {
        Instantiate(projectile, shootPosition.position, rotationParent.rotation);
        onShotEvt?.invoke();
      }
    }

    private class PlacedTurret {
      private readonly Turret backing;
      private readonly float fireRate;
      /// <summary>
      /// Enemies currently inside range; being a HashSet, an enemy that re-enters is not added
      /// twice.
      /// </summary>
      private readonly HashSet<Transform> _targetList = new HashSet<Transform>();
      private Option<Transform> _target = F.none<Transform>();
      private IDisposable _shootTracker = F.emptyDisposable;

      public PlacedTurret(Turret backing, float fireRate) {
        this.backing = backing;
        this.fireRate = fireRate;
        backing.onUpdate += update;
        backing.onDisable += stopShootCoroutine;
        // The enemy's own disable is also forwarded to removeTarget, so a target that dies inside
        // range is dropped; that subscription ends with the turret's game object.
        backing.onTriggerEnter2D += collision => {
          var c = collision.GetComponentInParent<Creature>();
          if (c && c.gameObject.CompareTag(Tags.Enemy)) {
            addTarget(c.bodyTransform);
            c.gameObject.EnsureComponent<OnDisableForwarder>()
            .onEvent.subscribe(backing.gameObject.asDisposableTracker(), _ => removeTarget(c.bodyTransform));
          }
        };
        backing.onTriggerExit2D += _ => {
          var c = _.GetComponentInParent<Creature>();
          if (c && c.gameObject.CompareTag(Tags.Enemy)) removeTarget(c.bodyTransform);
        };
      }

      private void update() {
        foreach (var target in _target) backing.lookAt(target.position);
      }

      private void addTarget(Transform target) {
        // Only the first enemy to enter an empty range becomes the target; later ones wait in the
        // set.
        var origEmpty = _targetList.isEmpty();
        _targetList.Add(target);
        if (origEmpty) setTarget(target);
      }

      private void removeTarget(Transform target) {
        _targetList.Remove(target);
        // Removing an enemy that is not the current target leaves aiming and shooting unchanged.
        if (_target.valueOut(out var current) && current != target) return;
        if (_targetList.headOption().valueOut(out var newTarget)) {
          setTarget(newTarget);
        }
        else {
          _target = F.none<Transform>();
          stopShootCoroutine();
          backing.resetPosition.DORestart(true);
        }
      }

      private void setTarget(Transform target) {
        backing.lookAt(target.position);
        stopShootCoroutine();
        _target = target.some();
        // Disposing the previous timer first keeps only one timer running. The interval is
        // 1/fireRate, e.g. a fireRate of 2 gives 0.5 seconds, and returning true keeps the timer
        // repeating.
        _shootTracker = ASync.EveryXSeconds(1 / fireRate, backing, () => {
          backing.shoot();
          return true;
        });
      }

      private void stopShootCoroutine() => _shootTracker.Dispose();
    }
  }
}
