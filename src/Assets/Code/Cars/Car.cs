/*
 * Drives a 2D physics car on each physics step by turning the requested drive mode and tilt into
 * motor speeds and torque limits on the car's wheel and hinge joints, extra body forces and
 * smoothed tilt. The same step also checks whether a flipped car has lost and sets the mud
 * particle emission. init must run first: it gathers the motorised joints, picks the left wheel
 * hinge and subscribes collision observers. Those observers reset framesSinceRBCollision, stamp
 * lastWheelLeftCollision and set doMud, which updatePhysicsInner later reads. getWheelForce picks
 * each joint's torque limit, optionally from the serialisable CarAccelerations settings.
 */
using System;
using System.Linq;
using AdvancedInspector;
using Assets.Code.level;
using unity_setting_handles;
using Assets.Code.Utils;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.unity_serialization;
using UnityEngine;
using UnityEngine.Serialization;

using static Assets.Code.Utils.Collision2DObs;

namespace Assets.Code {
  [AdvancedInspector(true)]
  public class Car : BaseCarWithWheels {
    /// <summary>
    /// Base motor speed magnitude, scaled by calculatedBoost, speedRatio and wheelRatio to give
    /// maxSpeed.
    /// </summary>
    public float wheelSpeed = 1500f;
    public float rotationForce;
    /// <summary>
    /// Horizontal world-space push applied each accelerating step, signed by drive direction and
    /// scaled by speedRatio.
    /// </summary>
    public float forceRight = 100;
    /// <summary>
    /// Extra force in the body's local space, applied only when nonzero and the car is not flipped.
    /// </summary>
    public Vector2 relativeForce = Vector2.zero;

    bool smoothMaxSpeedOn => smoothMaxSpeed;

    [SerializeField]
    private bool smoothMaxSpeed;

    [Inspect("smoothMaxSpeedOn")] [SerializeField]
    private float smoothMaxSpeedWindow = 5;

    /// <summary>
    /// Seconds a flipped car may go without wheel contact or movement before lost is set.
    /// </summary>
    [SerializeField] private float cantMoveDelaySeconds = 4;
    [SerializeField] private float movingVelocityThreshold = 3;

    /// <summary>
    /// Counts steps since any child rigidbody collided; only the real player subscribes a reset,
    /// and above 10 the car counts as moving.
    /// </summary>
    int framesSinceRBCollision;
    public override int framesSinceWheelCollision => framesSinceRBCollision;
    /// <summary>
    /// fixedTime of the last enter or stay contact on the left wheel hinge; set only when
    /// lowerSpeedWhenFrontWheelNotTouching is on.
    /// </summary>
    float lastWheelLeftCollision;
    float lastMoveTime;

    [Inspect("isMotorcycleOn")] [SerializeField]
    private bool useLegacyWheelParticles = true;

    /// <summary>
    /// Set by a terrain contact on the left wheel, then read and cleared every step, so emission
    /// stays on only while contact continues.
    /// </summary>
    bool doMud;
    ParticleSystem mudParticles;

    private bool smoothSpeedupOn => smoothSpeedup;

    [SerializeField]
    private bool smoothSpeedup;

    [Inspect("smoothSpeedupOn")] [SerializeField]
    private float smoothSpeedupThreshold;

    [Inspect("smoothSpeedupOn")] [SerializeField]
    private float smoothSpeedupRatio = 0.1f;

    /// <summary>
    /// When on, a joint already spinning past its motor target in the driving direction has its
    /// motor switched off so it is not slowed.
    /// </summary>
    [SerializeField] private bool disableMotorOnHighSpeed;

    private bool lowerSpeedOn => lowerSpeedWhenFrontWheelNotTouching;

    [SerializeField]
    private bool lowerSpeedWhenFrontWheelNotTouching;

    [Inspect("lowerSpeedOn"), SerializeField]
    private float lowerSpeedDelay = 0.1f;

    [Inspect("lowerSpeedOn"), SerializeField]
    private float lowerSpeedAngularVelocityThreshold = 20;

    [Inspect("lowerSpeedOn"), SerializeField]
    private float lowerSpeedRatio = 0.5f;

    [SerializeField] private bool loseWhenFlippedOver = true;

    /// <summary>
    /// This car never exposes the level-number interface.
    /// </summary>
    public override Option<ICarUsingLevelNumber> asCarUsingLevelNumber { get; } = Option<ICarUsingLevelNumber>.None;

    [Serializable]
    class UnityOptionTiltInertia : UnityOption<TiltInertia> {}
    [Serializable]
    public class UnityOptionCarAccelerations : UnityOption<CarAccelerations> {
      public UnityOptionCarAccelerations() {}
      public UnityOptionCarAccelerations(Option<CarAccelerations> value) : base(value) {}
    }

    [HeaderAttribute("Stop when button is released")]
    [SerializeField]
    bool brakeWhenReleased;

    bool brakeWhenReleasedOn => brakeWhenReleased;

    [Inspect("brakeWhenReleasedOn"), SerializeField]
    protected float brakeWheelForce = 50;

    /// <summary>
    /// Tilt smoothing settings; the reciprocal of inertia is the step size or lerp fraction, so a
    /// larger inertia follows input more slowly.
    /// </summary>
    [Serializable] struct TiltInertia {
      [SerializeField, FormerlySerializedAs("mode")] private Mode _mode;
      [SerializeField, FormerlySerializedAs("inertia")] private float _inertia;

      public Mode mode { get { return _mode; } }
      public float inertia { get { return _inertia; } }

      // By MoveTowards we mean that some small window of time has to pass while
      // player holds and moves towards position, affects both forward and backward tilt of the player.
      public enum Mode : byte { MoveTowards, Lerp }
    }
    /// <summary>
    /// Filled by init; updatePhysicsInner iterates these arrays every step.
    /// </summary>
    WheelJoint2D[] wheelJoints;
    HingeJoint2D[] hingeJoints;
    SliderJoint2D[] sliders;
    /// <summary>
    /// Hinge whose name contains "left"; it feeds the front-wheel contact time, the mud trigger and
    /// the mud emission rate.
    /// </summary>
    HingeJoint2D leftWheelJoint;

    [SerializeField] UnityOptionTiltInertia tiltInertia;

    [ReadOnly, Inspect] float currentTiltWithInertia;

    /// <summary>
    /// Forward and backward acceleration curves; getWheelForce picks one by drive mode.
    /// </summary>
    [Serializable] public struct CarAccelerations : IEquatable<CarAccelerations> {
      [FormerlySerializedAs("forwards")]
      [SerializeField]
      private CarAcceleration _forwards;
      [FormerlySerializedAs("backwards")]
      [SerializeField]
      private CarAcceleration _backwards;
      public CarAccelerations(CarAcceleration _forwards, CarAcceleration _backwards) {
        this._forwards = _forwards;
        this._backwards = _backwards;
      }

      public CarAcceleration forwards => _forwards;
      public CarAcceleration backwards => _backwards;
      public override string ToString() => $"CarAccelerations(_forwards: {_forwards}, _backwards: {_backwards})";
      /// <summary>
      /// Combines field hashes with multiply-by-397 and XOR; unchecked lets the product wrap.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode*397) ^ _forwards.GetHashCode();
          hashCode = (hashCode*397) ^ _backwards.GetHashCode();
          return hashCode;
        }
      }
      public bool Equals(CarAccelerations other) => _forwards.Equals(other._forwards) && _backwards.Equals(other._backwards);
      public override bool Equals(object obj) => obj is CarAccelerations && Equals((CarAccelerations) obj);
      public static bool operator ==(CarAccelerations left, CarAccelerations right) => left.Equals(right);
      public static bool operator !=(CarAccelerations left, CarAccelerations right) => !left.Equals(right);
    }
    /// <summary>
    /// Torque curve from startingWheelForce at zero joint speed to cappedWheelForce at
    /// wheelSpeedThreshold and beyond.
    /// </summary>
    [Serializable] public struct CarAcceleration : IEquatable<CarAcceleration> {
      [SerializeField][FormerlySerializedAs("startingWheelForce")]
      private float _startingWheelForce;
      [SerializeField][FormerlySerializedAs("cappedWheelForce")]
      private float _cappedWheelForce;
      [SerializeField][FormerlySerializedAs("wheelSpeedThreshold")]
      private float _wheelSpeedThreshold;

      public CarAcceleration(float _startingWheelForce, float _cappedWheelForce, float _wheelSpeedThreshold) {
        this._startingWheelForce = _startingWheelForce;
        this._cappedWheelForce = _cappedWheelForce;
        this._wheelSpeedThreshold = _wheelSpeedThreshold;
      }

      public float startingWheelForce => _startingWheelForce;
      public float cappedWheelForce => _cappedWheelForce;
      // Angular threshold after which fully capped wheel force is applied.
      public float wheelSpeedThreshold => _wheelSpeedThreshold;
      public override string ToString() => $"CarAcceleration(_startingWheelForce: {_startingWheelForce}, _cappedWheelForce: {_cappedWheelForce}, _wheelSpeedThreshold: {_wheelSpeedThreshold})";
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode*397) ^ _startingWheelForce.GetHashCode();
          hashCode = (hashCode*397) ^ _cappedWheelForce.GetHashCode();
          hashCode = (hashCode*397) ^ _wheelSpeedThreshold.GetHashCode();
          return hashCode;
        }
      }
      public bool Equals(CarAcceleration other) => _startingWheelForce.Equals(other._startingWheelForce) && _cappedWheelForce.Equals(other._cappedWheelForce) && _wheelSpeedThreshold.Equals(other._wheelSpeedThreshold);
      public override bool Equals(object obj) => obj is CarAcceleration && Equals((CarAcceleration) obj);
      public static bool operator ==(CarAcceleration left, CarAcceleration right) => left.Equals(right);
      public static bool operator !=(CarAcceleration left, CarAcceleration right) => !left.Equals(right);
    }

    // Disabled by default, because we want 'more default' behavior in the inspector.
    [SerializeField] UnityOptionCarAccelerations accelerationSettings;

    /// <summary>
    /// When Some, replaces wheelForce and takes precedence over braking.
    /// </summary>
    Option<float> wheelForceOverride = F.none<float>();
    /// <summary>
    /// Per-step drive logic; order matters because speedRatio and wheelRatio feed maxSpeed, which
    /// feeds both joint loops and the body push.
    /// </summary>
    protected override void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir) {
      var magnitude = body.velocity.magnitude;
      var forwardVelocity = calcForwardVelocity();
      var angularVelocity = body.angularVelocity;
      // Automatic acceleration override if braking so we don't drive backwards.
      var wantsToBrake = driveMode == DriveMode.Nothing && brakeWhenReleased;

      // Stored before the max-speed cap below can rewrite driveMode to Nothing.
      driveModeForSounds = driveMode;

      // Above calculatedMaxSpeed while moving along the requested direction of x, the input is
      // treated as Nothing: no motor target and no push.
      if (driveMode == DriveMode.AccelerateForward) {
        if (body.velocity.x > 0 && magnitude > calculatedMaxSpeed) driveMode = DriveMode.Nothing;
      }
      else if (driveMode == DriveMode.AccelerateBackward) {
        if (body.velocity.x < 0 && magnitude > calculatedMaxSpeed) driveMode = DriveMode.Nothing;
      }

      float speedRatio = 1,
            wheelRatio = 1;

      // Inside the window, speedRatio fades linearly to 0 at calculatedMaxSpeed.
      if (driveMode != DriveMode.Nothing && smoothMaxSpeed) {
        var windowStart = calculatedMaxSpeed - smoothMaxSpeedWindow;
        if (magnitude > windowStart) {
          speedRatio = Mathf.Lerp(1, 0, (magnitude - windowStart) / smoothMaxSpeedWindow);
        }
      }

      if (driveMode != DriveMode.Nothing && smoothSpeedup && forwardVelocity < smoothSpeedupThreshold) {
        speedRatio = Math.Min(speedRatio,
          Mathf.Lerp(smoothSpeedupRatio, 1, forwardVelocity / smoothSpeedupThreshold)
        );
      }

      // Front wheel airborne plus fast rotation lowers wheel speed; angularVelocity is signed, so
      // only rotation in the positive direction counts.
      if (
        lowerSpeedWhenFrontWheelNotTouching &&
        Time.fixedTime - lastWheelLeftCollision > lowerSpeedDelay &&
        angularVelocity > lowerSpeedAngularVelocityThreshold
      ) {
        wheelRatio = Math.Min(wheelRatio, lowerSpeedRatio);
      }

      // True for both forward and backward acceleration.
      var isForward = driveMode != DriveMode.Nothing;
      // With wheelSpeed 1500, boost 1, speedRatio 0.5 and wheelRatio 1, maxSpeed is 750, or -750
      // when reversing.
      var maxSpeed = isForward ? wheelSpeed * calculatedBoost * speedRatio * wheelRatio : 0;
      if (driveMode == DriveMode.AccelerateBackward) maxSpeed *= -1;
      var newForce = wheelForce;
      var isWheelForceActive = isForward;
      if (wheelForceOverride.isSome) {
        newForce = wheelForceOverride.__unsafeGetValue;
      }
      else if (wantsToBrake) {
        maxSpeed = 0;
        newForce = brakeWheelForce;
        isWheelForceActive = true;
      }

      for (var i = 0; i < wheelJoints.Length; i++) {
        var wheelJoint = wheelJoints[i];
        var motor = wheelJoint.motor;

        // Wheel joints use the negated target while hinge joints use it directly, so the two joint
        // types spin by opposite sign conventions.
        motor.motorSpeed = -maxSpeed;
        // With acceleration settings, each joint's torque limit follows its own current
        // jointSpeed.
        motor.maxMotorTorque = getWheelForce(newForce, wheelJoint.jointSpeed, driveMode);
        wheelJoint.motor = motor;

        var useMotor = isWheelForceActive;
        if (!startedDriving) {
          // Disallow braking when not started driving.
          useMotor = true;
          // Stay still until player starts driving.
          motor.motorSpeed = 0;
          wheelJoint.motor = motor;
        }
        else {
          // Disallow driving above `maxSpeed` while driving forwards and vice versa.
          // Disallow slowing down when no acceleration.
          if (!wantsToBrake && disableMotorOnHighSpeed && (maxSpeed < 0 ? wheelJoint.jointSpeed > -maxSpeed : wheelJoint.jointSpeed < -maxSpeed)) {
            useMotor = false;
          }
        }

        wheelJoint.useMotor = useMotor;
      }

      for (var i = 0; i < hingeJoints.Length; i++) {
        var hingeJoint = hingeJoints[i];
        var motor = hingeJoint.motor;

        motor.motorSpeed = maxSpeed;
        motor.maxMotorTorque = getWheelForce(newForce, hingeJoint.jointSpeed, driveMode);
        hingeJoint.motor = motor;

        var useMotor = isWheelForceActive;
        if (!startedDriving) {
          // Allow braking only when started driving.
          useMotor = true;
          // Stay still until player starts driving.
          motor.motorSpeed = 0;
          hingeJoint.motor = motor;
        }
        else {
          // Disallow driving above `maxSpeed` while driving forwards and vice versa.
          // Disallow slowing down when no acceleration.
          if (!wantsToBrake && disableMotorOnHighSpeed && (maxSpeed < 0 ? hingeJoint.jointSpeed < maxSpeed : hingeJoint.jointSpeed > maxSpeed)) {
            useMotor = false;
          }
        }

        hingeJoint.useMotor = useMotor;
      }

      // Slider motors are given a speed proportional to translation but are switched off every
      // step, so sliders move freely.
      for (var i = 0; i < sliders.Length; i++) {
        var sliderJoint = sliders[i];
        var motor = sliderJoint.motor;

        motor.maxMotorTorque = 100;
        motor.motorSpeed = sliderJoint.jointTranslation * 100;
        sliderJoint.motor = motor;

        sliderJoint.useMotor = false;
      }
      // The extra push and torque are skipped while the car is flipped.
      if (isForward) {
        if (!flippedOver) {
          var direction = driveMode == DriveMode.AccelerateBackward ? -1 : 1;
          body.AddForce(new Vector2(forceRight * speedRatio * direction, 0));
          if (relativeForce != Vector2.zero) {
            body.AddRelativeForce(relativeForce);
          }
          // Math.Sign(0) is 0, so torque is also applied when the body is not rotating.
          if (!Mathf.Approximately(rotationForce, 0) &&
              // If rotationForce is in the direction of current angular velocity,
              // don't do anything to prevent crazy car spinning.
              Math.Sign(rotationForce) != Math.Sign(angularVelocity)
          ) {
            body.AddTorque(rotationForce);
          }
        }
      }

      framesSinceRBCollision++;
      // Fast movement or more than 10 steps without rigidbody contact both refresh lastMoveTime.
      if (body.velocity.magnitude >= movingVelocityThreshold || framesSinceRBCollision > 10) {
        lastMoveTime = Time.fixedTime;
      }

      // Lost once the later of the last wheel contact and the last move is more than
      // cantMoveDelaySeconds ago.
      if (loseWhenFlippedOver && flippedOver && Time.time - Math.Max(lastWheelCollision, lastMoveTime) > cantMoveDelaySeconds) {
        lost = true;
      }

      if (isMotorcycleOn && mudParticles && useLegacyWheelParticles) {
        ParticleSystem.EmissionModule emission = mudParticles.emission;
        emission.enabled = doMud;
        // The rate tracks left wheel spin: a jointSpeed of ±500 gives 100 particles per second.
        emission.rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Abs(leftWheelJoint.jointSpeed) / 5);
        doMud = false;
      }

      // +tilt is left
      if (tiltInertia.isSome) {
        // With Lerp and inertia 4, the tilt moves a quarter of the remaining gap each step: 0
        // toward 1 gives 0.25, then 0.4375.
        var inertia = tiltInertia.__unsafeGetValue;
        if (inertia.mode == TiltInertia.Mode.MoveTowards) {
          currentTiltWithInertia = Mathf.MoveTowards(currentTiltWithInertia, tilt, 1f / inertia.inertia);
        } else if (inertia.mode == TiltInertia.Mode.Lerp) {
          currentTiltWithInertia = Mathf.Lerp(currentTiltWithInertia, tilt, 1f / inertia.inertia);
        }
      }
      else {
        // Without inertia settings, the raw input is used directly.
        currentTiltWithInertia = tilt;
      }
      handleTilt(
        currentTiltWithInertia, tiltStrength, maxTiltSpeed, body,
        constrainTilt: true, conserveMomentum: true
      );
    }

    /// <summary>
    /// While driving with settings, returns Lerp(starting, capped, speed / threshold) with t
    /// clamped to 0..1; for example 100 to 40 over 1000 at speed 250 gives 85. Otherwise it returns
    /// newForce unchanged, including during braking because driveMode is then Nothing.
    /// </summary>
    float getWheelForce(float newForce, float jointSpeed, DriveMode driveMode) {
      if (accelerationSettings.isSome && driveMode != DriveMode.Nothing) {
        var acc = accelerationSettings.__unsafeGetValue;
        var forwardAcc = driveMode == DriveMode.AccelerateForward
                           ? acc.forwards
                           : acc.backwards;
        // Reversing negates speed so that spin in the backward direction counts as positive
        // progress along the backward curve.
        var speed = driveMode == DriveMode.AccelerateBackward
                      ? -jointSpeed
                      : jointSpeed;
        return Mathf.Lerp(
          forwardAcc.startingWheelForce, forwardAcc.cappedWheelForce,
          speed / forwardAcc.wheelSpeedThreshold
        );
      }
      else return newForce;
    }

    /// <summary>
    /// Velocity projected on the body's right axis; positive means moving the way the car faces.
    /// </summary>
    protected float calcForwardVelocity() => Vector3.Dot(body.transform.right.normalized, body.velocity);

    public override void resetState() {
      base.resetState();
      // Restarts the flip timer so a reset car is not judged stuck from stale time.
      lastMoveTime = Time.time;
    }

    public override void init(bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData) {
      // Only joints whose motor is enabled on the prefab are driven.
      wheelJoints = gameObject.GetComponentsInChildren<WheelJoint2D>().Where(c => c.useMotor).ToArray();

      // Hinges also need a lowercase "wheel" in their name; the "left" match ignores case, and if
      // several match, the last one wins. Both subscriptions below need such a hinge to exist.
      hingeJoints = gameObject.GetComponentsInChildren<HingeJoint2D>().Where(c => c.useMotor && c.gameObject.name.Contains("wheel")).ToArray();
      foreach (var hingeJoint in hingeJoints) {
        if (hingeJoint.gameObject.name.ToLower().Contains("left")) {
          leftWheelJoint = hingeJoint;
        }
      }

      sliders = gameObject.GetComponentsInChildren<SliderJoint2D>().Where(c => c.useMotor).ToArray();

      if (lowerSpeedWhenFrontWheelNotTouching) {
        // Enter and stay contacts both refresh the time, so sustained ground contact keeps it
        // current.
        leftWheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(gameObject, c => lastWheelLeftCollision = Time.fixedTime);
      }

      if (isMotorcycleOn && useLegacyWheelParticles) {
        // Uses the first ParticleSystem found among the children.
        mudParticles = gameObject.getComponentInChildren<ParticleSystem>();
        if (mudParticles) mudParticles.Play();

        leftWheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(gameObject, c => {
          if (c.gameObject.layer == (int)Layers.Terrain) {
            doMud = true;
          }
        });
      }

      if (realPlayer) {
        // Every Rigidbody2D in the hierarchy, not only wheels, is merged into one collision stream
        // that resets framesSinceRBCollision.
        var wheelRBs = gameObject.GetComponentsInChildren<Rigidbody2D>();

        var wheelCollision = wheelRBs
             .map(b => b.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay)
             .joinAll();
        wheelCollision.subscribe(gameObject, c => framesSinceRBCollision = 0);
      }
      // The base initialises last, after the joint arrays and subscriptions exist.
      base.init(realPlayer, startingHealth, carInitData);
    }
  }
}
