/*
 * Base for a physics car built on a Rigidbody2D. Each fixed step, once init has run, it reads
 * driveMode and updates the started, flipped and in-air flags. It then maps the mode to a tilt of
 * 1, -1 or 0, hands all of it to the subclass's updatePhysicsInner, and pushes onFixedUpdate. The
 * in-air check compares Time.time with lastWheelCollision, which subclasses refresh on wheel
 * contact. Trigger entries are forwarded to carTrigger, and resetState restores the flags for a
 * fresh run.
 */
using Assets.Code.level;
using Assets.Code.Utils;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code {
  public abstract class BaseCar : MonoBehaviour {
    public enum DriveMode : byte { Nothing, AccelerateForward, AccelerateBackward }

    // Fixed steps without a wheel contact after which the wheels count as in the air.
    const int IN_AIR_AFTER_FIXED_STEPS = 3;

    [SerializeField, NotNull] Rigidbody2D _body;
    [SerializeField] float maxSpeed = 20;
    [SerializeField] protected float wheelForce = 1000;
    [SerializeField] protected float tiltStrength = 100;
    [SerializeField] protected float maxTiltSpeed = 200;
    [SerializeField] bool isMotorcycle;

    readonly Subject<Collider2D> _carTrigger = new Subject<Collider2D>();
    readonly Subject<Unit> _onFixedUpdate = new Subject<Unit>();
    /// <summary>
    /// False until init has finished, so FixedUpdate does nothing on a car that was never
    /// initialized.
    /// </summary>
    bool initialized;
    /// <summary>
    /// Time.time of the latest wheel contact; resetState sets it to now so a fresh car does not
    /// start out counted as in the air.
    /// </summary>
    protected float lastWheelCollision;

    public Rigidbody2D body => _body;
    public IObservable<Collider2D> carTrigger => _carTrigger;
    public IObservable<Unit> onFixedUpdate => _onFixedUpdate;
    protected bool isMotorcycleOn => isMotorcycle;

    // The player's input, read every fixed step.
    public DriveMode driveMode { get; set; }
    public DriveMode driveModeForSounds { get; protected set; }
    public bool startedDriving { get; private set; }
    public bool flippedOver { get; protected set; }
    public bool lost { get; protected set; }
    public float calculatedMaxSpeed { get; private set; }
    public float calculatedBoost { get; private set; } = 1;

    public abstract Option<ICarUsingLevelNumber> asCarUsingLevelNumber { get; }
    public abstract int framesSinceWheelCollision { get; }

    protected abstract void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir);

    public virtual void init(
      bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData
    ) {
      // Without init data the boost is 1 and the max speed stays as configured; e.g. maxSpeed 20
      // with boost 1.5 gives 30.
      calculatedBoost = carInitData.map(data => data.boost).getOrElse(1f);
      calculatedMaxSpeed = maxSpeed * calculatedBoost;
      // Flags are reset before initialized is set, so the first active FixedUpdate already sees
      // fresh state.
      resetState();
      initialized = true;
    }

    public virtual void resetState() {
      driveMode = DriveMode.Nothing;
      driveModeForSounds = DriveMode.Nothing;
      startedDriving = false;
      flippedOver = false;
      lost = false;
      lastWheelCollision = Time.time;
    }

    void FixedUpdate() {
      if (!initialized) return;
      var mode = driveMode;
      if (mode != DriveMode.Nothing) startedDriving = true;
      // Flipped once the car's up vector points below horizontal, that is, rotated more than 90
      // degrees either way.
      flippedOver = body.transform.up.y < 0;
      // Example: with fixedDeltaTime 0.02 the wheels count as in the air once more than 0.06 s has
      // passed since the last contact.
      var wheelsInAir = Time.time - lastWheelCollision > IN_AIR_AFTER_FIXED_STEPS * Time.fixedDeltaTime;
      // Accelerating leans the car back (+tilt is left), reversing leans it forward.
      var tilt = mode == DriveMode.AccelerateForward ? 1f : mode == DriveMode.AccelerateBackward ? -1f : 0f;
      updatePhysicsInner(mode, tilt, wheelsInAir);
      _onFixedUpdate.push(F.unit);
    }

    void OnTriggerEnter2D(Collider2D collider) => _carTrigger.push(collider);

    // With momentum conserved the tilt is a torque (capped at maxTiltSpeed when constrained),
    // otherwise it sets the angular velocity directly.
    protected static void handleTilt(
      float tilt, float tiltStrength, float maxTiltSpeed, Rigidbody2D body,
      bool constrainTilt, bool conserveMomentum
    ) {
      if (!conserveMomentum) {
        // Without momentum a zero tilt stops the rotation outright.
        body.angularVelocity = tilt * maxTiltSpeed;
        return;
      }
      // With momentum conserved, a zero tilt adds no torque and leaves the current spin as it is.
      if (Mathf.Approximately(tilt, 0)) return;
      var spinsWithTilt = body.angularVelocity * tilt > 0;
      // The cap holds only while already spinning the same way as the tilt at maxTiltSpeed or
      // more; torque against the spin is still added, so the car can slow its rotation.
      if (constrainTilt && spinsWithTilt && Mathf.Abs(body.angularVelocity) >= maxTiltSpeed) return;
      body.AddTorque(tilt * tiltStrength);
    }
  }
}
