// Stand-in for Unity's 2D physics: Rigidbody2D integrated in the fixed step, joint motors, colliders that hold values; no collision solver.
namespace UnityEngine {
  public static class Physics2D {
    public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
    public static bool queriesHitTriggers { get; set; } = true;
    /// <summary>
    /// Never hits anything in this stub and returns a default hit whose collider is null, whereas
    /// Unity casts the ray against the scene's 2D colliders.
    /// </summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;
    internal static void reset() { gravity = new Vector2(0, -9.81f); queriesHitTriggers = true; }
  }

  public struct RaycastHit2D {
    public Collider2D collider { get; }
    public Vector2 point { get; }
    public Vector2 normal { get; }
  }

  public sealed class Rigidbody2D : Component {
    Vector2 force;
    float torque;
    public Vector2 velocity { get; set; }
    public float angularVelocity { get; set; }
    /// <summary>
    /// Fixed in this stub; Unity's Rigidbody2D exposes angular drag as a settable property, with
    /// 0.05 as its default.
    /// </summary>
    const float angularDrag = 0.05f;
    public bool freezeRotation { get; set; }

    public Vector2 position {
      get => transform.position;
      set => transform.position = new Vector3(value.x, value.y, transform.position.z);
    }
    public float rotation {
      get => transform.eulerAngles.z;
      set => transform.rotation = Quaternion.Euler(0, 0, value);
    }

    public void AddForce(Vector2 f) => force += f;
    public void AddRelativeForce(Vector2 f) => AddForce(transform.rotation * f);
    public void AddTorque(float t) => torque += t;

    internal override void attached() => Loop.physics.Add(this);
    internal override void fixedStep(float dt) {
      if (!go.activeInHierarchy) return;
      velocity += (Physics2D.gravity + force) * dt;
      angularVelocity += torque * Mathf.Rad2Deg * dt;
      angularVelocity *= 1f / (1f + angularDrag * dt);
      if (freezeRotation) angularVelocity = 0;
      force = Vector2.zero;
      torque = 0;
      nextPosition = position + velocity * dt;
      nextRotation = rotation + angularVelocity * dt;
    }
    Vector2? nextPosition;
    float nextRotation;
    internal int depth() { int d = 0; for (var t = transform.parent; t != null; t = t.parent) d++; return d; }
    internal void applyPose() {
      if (nextPosition == null) return;
      position = nextPosition.Value;
      if (rotation != nextRotation) rotation = nextRotation;
      nextPosition = null;
    }
  }

  public struct JointMotor2D {
    public float motorSpeed { get; set; }
    public float maxMotorTorque { get; set; }
  }

  public class Joint2D : Behaviour {
    public Rigidbody2D connectedBody { get; set; }
    internal override void attached() => Loop.physics.Add(this);
    internal float relativeSpeed() {
      var body = GetComponent<Rigidbody2D>();
      return connectedBody ? connectedBody.angularVelocity - (body ? body.angularVelocity : 0) : 0;
    }
    internal void drive(bool useMotor, JointMotor2D motor, float dt) {
      if (!useMotor || !isActiveAndEnabled || !connectedBody) return;
      var max = motor.maxMotorTorque * Mathf.Rad2Deg * dt;
      connectedBody.angularVelocity += Mathf.Clamp(motor.motorSpeed - relativeSpeed(), -max, max);
    }
  }
  public class AnchoredJoint2D : Joint2D { }
  public sealed class WheelJoint2D : AnchoredJoint2D {
    public JointMotor2D motor { get; set; }
    public bool useMotor { get; set; }
    public float jointSpeed => relativeSpeed();
    internal override void fixedStep(float dt) => drive(useMotor, motor, dt);
  }
  public sealed class HingeJoint2D : AnchoredJoint2D {
    public JointMotor2D motor { get; set; }
    public bool useMotor { get; set; }
    public float jointSpeed => relativeSpeed();
    internal override void fixedStep(float dt) => drive(useMotor, motor, dt);
  }
  public sealed class SliderJoint2D : AnchoredJoint2D {
    public JointMotor2D motor { get; set; }
    public bool useMotor { get; set; }
    /// <summary>
    /// Always 0 in this stub, and this joint's motor is never driven, whereas Unity reports the
    /// joint's translation and runs its motor.
    /// </summary>
    public float jointTranslation { get; }
  }

  public class Collider2D : Behaviour { }
  public class Collider : Component { }
  public sealed class CircleCollider2D : Collider2D {
    public float radius { get; set; } = 0.5f;
  }

  public class Collision2D {
    public Collision2D(Collider2D collider, Vector2 relativeVelocity = default) {
      this.collider = collider;
      this.relativeVelocity = relativeVelocity;
    }
    public Collider2D collider { get; }
    public GameObject gameObject => collider ? collider.gameObject : null;
    public Transform transform => collider ? collider.transform : null;
    public Vector2 relativeVelocity { get; }
  }
}
