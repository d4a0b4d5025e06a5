// Tests of the cars: car physics, skateboard, rocket boost, animations, colours, part sprites, parts, braking.
using System;
using System.Linq;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Cars.components;
using Assets.Code.Cars.Customizable;
using Assets.Code.Cars.assets;
using Assets.Code.CarVisuals;
using Assets.Code.Utils;
using Assets.modules.module_sounds;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Tween.fun_tween.serialization.manager;
using unity_setting_handles;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;
using Spine;
using Spine.Unity;
using Xunit;

namespace Game.Tests {
  public class CarTests {
    /// <summary>
    /// Shared empty option passed as the hp argument of every init call below.
    /// </summary>
    static readonly Option<WorldBinding.PlayerHp> noHp = Option<WorldBinding.PlayerHp>.None;

    /// <summary>
    /// xUnit builds a new CarTests for every Fact, so each test starts from a reset scene, with no
    /// gravity pulling on the velocities it asserts.
    /// </summary>
    public CarTests() {
      Scene.reset();
      Physics2D.gravity = Vector2.zero;
    }

    // A car body with a wheel joint (on the body) to its left wheel and a hinge (on a child) to its right wheel.
    static T car<T>(out WheelJoint2D wj, out HingeJoint2D hj) where T : Car {
      var c = Scene.add<T>("car");
      var body = c.gameObject.AddComponent<Rigidbody2D>();
      var l = Scene.add<Rigidbody2D>("left wheel", c.transform);
      var r = Scene.add<Rigidbody2D>("right wheel", c.transform);
      // The wheel joint sits on the car's own GameObject while the hinge is on a separate child,
      // so the tests can compare motor settings on both kinds of joint.
      wj = c.gameObject.AddComponent<WheelJoint2D>();
      hj = Scene.add<HingeJoint2D>("wheel hinge", c.transform);
      wj.connectedBody = l;
      hj.connectedBody = r;
      wj.useMotor = hj.useMotor = true;
      // set writes private fields by name and returns its receiver, which lets the calls chain.
      // The tilt values 10 and 30 are the ones the tilt assertions in the first two tests refer
      // to.
      c.set("_body", body).set("_leftWheel", l).set("_rightWheel", r).set("tiltStrength", 10f).set("maxTiltSpeed", 30f);
      return c;
    }

    static T snd<T>(string name) where T : MonoBehaviour {
      var s = Scene.add<AudioSource>(name);
      // The clip is one second of mono audio: 44100 samples at 44100 Hz.
      s.clip = AudioClip.Create(name, 44100, 1, 44100, false);
      return s.gameObject.AddComponent<T>().set("_source", s);
    }
    static bool playing(Component c) => c.GetComponent<AudioSource>().isPlaying;

    // A new array for a serialized field whose element type is private, and its items set field by field.
    static void arr(object owner, string field, params object[][] items) {
      // The element type comes from the array the field holds now, so the field must already hold
      // an array (an empty one will do) when arr is called.
      var t = owner.get<Array>(field).GetType().GetElementType();
      var a = Array.CreateInstance(t, items.Length);
      for (var i = 0; i < items.Length; i++) {
        // Passing true allows a non-public parameterless constructor.
        var e = Activator.CreateInstance(t, true);
        // Each item is a flat list of name/value pairs read two at a time. { "_railSound", grind,
        // "_tag", "rail" } sets two fields on one element.
        for (var k = 0; k < items[i].Length; k += 2) e.set((string) items[i][k], items[i][k + 1]);
        a.SetValue(e, i);
      }
      owner.set(field, a);
    }

    static void fixedSteps(int n, Action each = null) {
      // each runs before every step of 0.02 s, so n steps advance n × 0.02 s; for example, 50
      // steps make one second.
      for (var i = 0; i < n; i++) { each?.Invoke(); Host.step(0.02f); }
    }

    [Fact]
    public void car_drives_forward_capped_and_brakes_when_released() {
      // CarInitData(1.5f) supplies the boost of 1.5 named in the comment after the 55-step run.
      var c = car<Car>(out var wj, out var hj).set("brakeWhenReleased", true);
      c.init(true, noHp, new CarInitData(1.5f).some());
      // With no drive mode, five steps leave the car still, and because brakeWhenReleased is on
      // the motors stay enabled at speed 0.
      fixedSteps(5);
      Assert.Equal(Vector2.zero, c.body.velocity);
      Assert.True(wj.useMotor && wj.motor.motorSpeed == 0);

      c.driveMode = BaseCar.DriveMode.AccelerateForward;
      fixedSteps(5);
      // The two joints get opposite signs. 2250 is 1.5 times the 1500 that the next test sees
      // backward without init data.
      Assert.Equal(-2250f, wj.motor.motorSpeed);
      Assert.Equal(2250f, hj.motor.motorSpeed);
      Assert.Equal(1000f, hj.motor.maxMotorTorque);
      Assert.True(c.leftWheel.angularVelocity < -100);
      // With the five earlier steps this makes 60 steps, which is the 1.2 s used below.
      fixedSteps(55);
      // forceRight 100 would give 120 m/s in 1.2 s: the max speed 20 * boost 1.5 caps it.
      Assert.InRange(c.body.velocity.x, 29f, 32.1f);
      Assert.True(c.transform.position.x > 10);
      // Tilt leans the car back, up to maxTiltSpeed.
      Assert.InRange(c.body.angularVelocity, 25f, 42f);

      c.driveMode = BaseCar.DriveMode.Nothing;
      fixedSteps(1);
      // Released with brakeWhenReleased still on, both motors stay engaged at speed 0 and hold the
      // wheels with a torque of 50.
      Assert.True(wj.useMotor && hj.useMotor && wj.motor.motorSpeed == 0 && hj.motor.motorSpeed == 0);
      Assert.Equal(50f, wj.motor.maxMotorTorque);
      c.set("brakeWhenReleased", false);
      fixedSteps(1);
      // Without brakeWhenReleased, a released car switches both motors off.
      Assert.False(wj.useMotor || hj.useMotor);
      // Reversing below the reverse speed keeps the motors on with disableMotorOnHighSpeed.
      c.set("disableMotorOnHighSpeed", true).driveMode = BaseCar.DriveMode.AccelerateBackward;
      fixedSteps(1);
      Assert.True(wj.useMotor && hj.useMotor);
    }

    [Fact]
    public void acceleration_settings_and_tilt_inertia_shape_the_forces() {
      // The asserts below read the first number of each triple as the starting motor torque: 100
      // forward and 7 backward.
      var c = car<Car>(out var wj, out var hj).set("accelerationSettings", new Car.UnityOptionCarAccelerations(
        new Car.CarAccelerations(new Car.CarAcceleration(100, 1000, 229.2f), new Car.CarAcceleration(7, 70, 1)).some()));
      var ti = c.get<object>("tiltInertia");
      // tiltInertia is filled through its private _isSome and _value fields. The value's type is
      // the first generic argument of the field type's base class, and its _inertia is 4.
      ti.set("_isSome", true).set("_value", Activator.CreateInstance(ti.GetType().BaseType.GetGenericArguments()[0]).set("_inertia", 4f));
      c.init(false, noHp, F.none<CarInitData>());
      c.driveMode = BaseCar.DriveMode.AccelerateForward;
      fixedSteps(1);
      Assert.Equal(100f, hj.motor.maxMotorTorque);
      // Tilt 1/4 of the way in: torque 2.5 instead of 10.
      Assert.InRange(c.body.angularVelocity, 2.5f, 3.2f);
      fixedSteps(1);
      Assert.InRange(hj.motor.maxMotorTorque, 500f, 600f);
      c.driveMode = BaseCar.DriveMode.AccelerateBackward;
      fixedSteps(1);
      Assert.Equal(7f, hj.motor.maxMotorTorque);
      Assert.Equal(-1500f, hj.motor.motorSpeed);
    }

    [Fact]
    public void car_flipped_over_without_wheel_contact_is_lost() {
      var c = car<Car>(out _, out _);
      c.transform.rotation = Quaternion.Euler(0, 0, 180);
      c.init(true, noHp, F.none<CarInitData>());
      // Body contact is simulated by sending the collision message straight to the car, with a
      // Collision2D built on null.
      void bodyContact() => c.SendMessage("OnCollisionEnter2D", new Collision2D(null));
      // 195 steps are 3.9 s of body contact: the car is flipped over but not yet lost. Ten more
      // steps (4.1 s) make it lost, so the cut-off lies between the two.
      fixedSteps(195, bodyContact);
      Assert.True(c.flippedOver);
      Assert.False(c.lost);
      fixedSteps(10, bodyContact);
      Assert.True(c.lost);

      c.resetState();
      // After resetState, 250 steps (5 s, past that cut-off) with a wheel touching as well as the
      // body must not lose the car.
      fixedSteps(250, () => { bodyContact(); c.leftWheel.SendMessage("OnCollisionEnter2D", new Collision2D(null)); });
      Assert.False(c.lost);
    }

    [Fact]
    public void break_routine_slows_x_velocity_linearly_to_zero() {
      var a = Scene.add<Rigidbody2D>("a");
      var b = Scene.add<Rigidbody2D>("b");
      a.velocity = new Vector2(10, 3);
      b.velocity = new Vector2(-10, 0);
      // Both routines get 1 as the second argument. After 25 steps (0.5 s) each x speed is about
      // half, 10 → 5 and -10 → -5, which is a linear fall, while a's y stays 3.
      ASync.StartCoroutine(RigidBody2DUtils.breakRoutineV2(a, 1));
      ASync.StartCoroutine(RigidBody2DUtils.breakRoutineV2(b, 1));
      fixedSteps(25);
      Assert.InRange(a.velocity.x, 4f, 6f);
      Assert.Equal(3f, a.velocity.y);
      Assert.InRange(b.velocity.x, -6f, -4f);
      // x is set to 1 at 0.5 s, below the 10 × (1 − 0.6) = 4 the ramp would give at 0.6 s, and the
      // test expects the routine to leave it unchanged rather than raise it.
      a.velocity = new Vector2(1, 3);
      fixedSteps(5);
      Assert.Equal(1f, a.velocity.x);
      // Thirty more steps end at 1.2 s, past the 1 s span, with both speeds at or near zero.
      fixedSteps(30);
      Assert.InRange(a.velocity.x, 0f, 0.3f);
      Assert.InRange(b.velocity.x, -0.3f, 0f);
    }
  
    [Fact]
    public void skateboard_rails_obstacles_righting_sounds_and_states() {
      var c = car<SkateboardCar>(out _, out _);
      GameObject fell = new GameObject("board"), shield = new GameObject("shield");
      // fell must go inactive when knocked down; shield starts inactive and must show while
      // invulnerable.
      shield.SetActive(false);
      SoundEffectPlayer jump = snd<SoundEffectPlayer>("jump"), land = snd<SoundEffectPlayer>("land");
      ContinuousSoundPlayer ride = snd<ContinuousSoundPlayer>("ride"), grind = snd<ContinuousSoundPlayer>("grind");
      c.set("railingTags", new[] { "rail" }).set("jumpSound", jump).set("landSound", land).set("ridingSound", ride)
        .set("disableWhileFellDown", new[] { fell }).set("enableWhileInvulnerable", new[] { shield });
      arr(c, "railSounds", new object[] { "_railSound", grind, "_tag", "rail" });
      c.init(true, noHp, F.none<CarInitData>());
      var rail = Scene.add<CircleCollider2D>("rail");
      rail.tag = "rail";
      var obstacle = Scene.add<CircleCollider2D>("obstacle");
      var hits = 0;
      // hits counts obstacleHit events, showing which trigger contacts count.
      c.obstacleHit.subscribe(c.gameObject, _ => hits++);

      // A wheel touching a rail-tagged collider sets isRailing for one step; with no new contact
      // it clears on the next.
      c.leftWheel.SendMessage("OnCollisionEnter2D", new Collision2D(rail));
      fixedSteps(1);
      Assert.True(c.isRailing.value);
      fixedSteps(1);
      Assert.False(c.isRailing.value);
      // The untagged obstacle is expected not to count. Only after it is tagged
      // skateboard_obstacle does a hit register, giving 1.
      c.SendMessage("OnTriggerEnter2D", obstacle);
      obstacle.tag = Tags.skateboard_obstacle;
      c.SendMessage("OnTriggerEnter2D", obstacle);
      Assert.Equal(1, hits);

      // soundControl takes the previous state and then the new one.
      c.soundControl(SkateboardAnimState.Falling, SkateboardAnimState.Riding);
      Assert.True(playing(land) && playing(ride) && !playing(jump));
      c.soundControl(SkateboardAnimState.Riding, SkateboardAnimState.Jumping);
      Assert.True(playing(jump) && playing(grind) && !playing(ride));
      c.soundControl(SkateboardAnimState.Jumping, SkateboardAnimState.Falling);
      // After Falling, the grind sound still plays through three steps and has stopped by the
      // fourth.
      fixedSteps(3);
      Assert.True(playing(grind));
      fixedSteps(1);
      Assert.False(playing(grind));
      // Riding again within those frames keeps its sound.
      c.soundControl(SkateboardAnimState.Falling, SkateboardAnimState.Riding);
      c.soundControl(SkateboardAnimState.Riding, SkateboardAnimState.Falling);
      fixedSteps(1);
      c.soundControl(SkateboardAnimState.Falling, SkateboardAnimState.Riding);
      fixedSteps(4);
      Assert.True(playing(ride));

      // Knocked down hides the disableWhileFellDown objects; invulnerable shows the
      // enableWhileInvulnerable ones.
      c.setKnockedDownState(true);
      c.setInvulnerabilityState(true);
      Assert.False(fell.activeSelf);
      Assert.True(shield.activeSelf);

      // Tipped over past maxTiltAngle, it counts as flipped and a torque rights it.
      c.transform.rotation = Quaternion.Euler(0, 0, 100);
      fixedSteps(1);
      Assert.True(c.flippedOver);
      // A negative angular velocity turns the car clockwise, from 100° back toward upright.
      Assert.True(c.body.angularVelocity < -2);
    }

    [Fact]
    public void rocket_routine_flies_for_its_duration_then_restores() {
      var c = car<Car>(out _, out _);
      // The 30° tilt lets the test show that the rocket levels the body to rotation 0.
      c.transform.rotation = Quaternion.Euler(0, 0, 30);
      var r = c.gameObject.AddComponent<RocketBoostComponent>();
      CircleCollider2D regular = Scene.add<CircleCollider2D>("regular"), rocket = Scene.add<CircleCollider2D>("rocket");
      rocket.enabled = false;
      var fx = Scene.add<ParticleSystem>("fx");
      fx.setEmissionEnabled(false);
      var sound = snd<ContinuousSoundPlayer>("rocket");
      r.set("car", c).set("_rocketSound", sound).set("_rocketDuration", 0.5f).set("_rocketSpeed", 10f)
        .set("_regularModeColliders", new Collider2D[] { regular }).set("_rocketModeColliders", new Collider2D[] { rocket })
        .set("_rocketParticles", new[] { fx }).set("_rocketAppearanceAnimation", Scene.add<FunTweenManager>());
      // The asserts right after the start, before any step, expect rocket mode already on:
      // colliders swapped, particles emitting and the sound playing.
      r.StartCoroutine(r.rocketRoutine());
      Assert.True(!regular.enabled && rocket.enabled && fx.emission.enabled && playing(sound));

      // Fifteen steps are 0.3 s, inside the 0.5 s flight. Every rigidbody under the car moves at
      // (10, 0), and x has advanced about 10 × 0.3 = 3.
      fixedSteps(15);
      Assert.All(c.GetComponentsInChildren<Rigidbody2D>(), b => Assert.Equal(new Vector2(10, 0), b.velocity));
      Assert.Equal(0f, c.body.rotation);
      Assert.True(c.body.freezeRotation);
      Assert.InRange(c.transform.position.x, 2f, 3.2f);

      // Fifteen more steps reach 0.6 s, past the duration, so the regular colliders and free
      // rotation are back.
      fixedSteps(15);
      Assert.True(regular.enabled && !rocket.enabled && !fx.emission.enabled && !c.body.freezeRotation);
      // Zeroing the velocity and stepping another 0.6 s shows that nothing pushes the car any
      // more.
      c.body.velocity = Vector2.zero;
      fixedSteps(30);
      Assert.Equal(Vector2.zero, c.body.velocity);
      Assert.False(playing(sound));
    }
  
    [Fact]
    public void multiple_animations_by_speed_threshold_in_air_and_middle_wheel() {
      var c = car<Car>(out _, out _);
      var sk = Scene.add<SkeletonAnimation>("skeleton");
      AudioClip fastClip = AudioClip.Create("fast", 1, 1, 1, false), airClip = AudioClip.Create("air", 1, 1, 1, false);
      var m = Scene.add<MultipleCarAnimations>().set("skeletonAnimation", sk).set("inAirAnimationName", "air")
        .set("animationMaxSpeed", 1.5f).set("animationMinSpeed", -0.2f).set("_enableCustomSoundsForAnimations", true)
        .set("inAirAnimationAudioClip", airClip).set("animations", new[] {
          new MultipleCarAnimationsBase.AnimationBasedOnSpeed { animationName = "idle", speedRatio = 0.01f },
          new MultipleCarAnimationsBase.AnimationBasedOnSpeed { animationName = "slow", speedRatio = 0.01f },
          new MultipleCarAnimationsBase.AnimationBasedOnSpeed { animationName = "fast", speedThreshold = 100, speedRatio = 0.02f, audioClip = fastClip }
        });
      var audio = snd<CarAudioPlayer>("audio").some();
      var source = audio.get.GetComponent<AudioSource>();
      // Sets the left wheel's spin and runs one update while accelerating forward, with the given
      // count of frames in the air.
      void update(float wheel, int framesInAir) {
        c.leftWheel.angularVelocity = wheel;
        m.update(c, audio, BaseCar.DriveMode.AccelerateForward, framesInAir);
      }
      // A wheel spin of -50 picks slow, with time scale 50 × 0.01 = 0.5.
      update(-50, 0);
      Assert.Equal("slow", sk.AnimationName);
      Assert.Equal(0.5f, sk.timeScale, 4);
      // A spin of -100 reaches fast's threshold of 100. Its 100 × 0.02 = 2 is capped at
      // animationMaxSpeed 1.5, fast's clip goes to the audio source, and 9 frames in the air are
      // not yet enough for air.
      update(-100, 9);
      Assert.Equal("fast", sk.AnimationName);
      Assert.Equal(1.5f, sk.timeScale);
      Assert.Same(fastClip, source.clip);
      // A wheel spinning the other way (50) gives idle, and its -0.5 is raised to
      // animationMinSpeed -0.2.
      update(50, 0);
      Assert.Equal("idle", sk.AnimationName);
      Assert.Equal(-0.2f, sk.timeScale);
      // At 10 frames in the air, the air animation plays with the air clip and a track time-scale
      // minimum of 1.
      update(50, 10);
      Assert.Equal("air", sk.AnimationName);
      Assert.Equal(1, sk.state.GetCurrent(0).timeScaleMinimum);
      Assert.Same(airClip, source.clip);
      m.isEnabled = false;
      // Once disabled, update leaves the animation as it was, even at a spin of -150.
      update(-150, 0);
      Assert.Equal("air", sk.AnimationName);

      var mid = Scene.add<CarSpritesMiddleWheel>();
      Transform l = new GameObject("l").transform, r = new GameObject("r").transform, spin = new GameObject("spin").transform;
      r.localPosition = new Vector3(2, 2, 0);
      l.localRotation = Quaternion.Euler(0, 0, 70);
      mid.set("leftWheel", l).set("rightWheel", r).set("wheelToRotate", spin);
      // After one step the middle wheel sits at the midpoint (1, 1) and is angled along the line
      // between the wheels, atan2(2, 2) = 45°, while the spinning part copies the left wheel's
      // 70°.
      Host.step();
      Assert.Equal(new Vector3(1, 1, 0), mid.transform.localPosition);
      Assert.Equal(45f, mid.transform.localEulerAngles.z, 3);
      Assert.Equal(70f, spin.localEulerAngles.z, 3);
    }

    [Fact]
    public void simple_animation_speed_from_wheel_or_body_with_clamp_types() {
      var c = car<Car>(out _, out _);
      c.leftWheel.angularVelocity = 200;
      c.body.velocity = new Vector2(300, 0);
      var a = Scene.add<CarAnimationWithAnimator>();
      a.animator = a.gameObject.AddComponent<Animator>();
      a.animatorSpeedRatio = 0.01f;
      float speed(CarSprites.AnimatorClampType type, BaseCar.DriveMode mode = BaseCar.DriveMode.AccelerateForward) {
        a.animatorClampType = type;
        a.update(c, F.none<CarAudioPlayer>(), mode, 0);
        return a.animator.GetFloat("speed");
      }
      // The wheel gives -200 × 0.01 = -2 unclamped, 0 when negatives clamp to zero, and 2 when
      // mirrored.
      Assert.Equal(-2f, speed(CarSprites.AnimatorClampType.NonClamped), 4);
      Assert.Equal(0f, speed(CarSprites.AnimatorClampType.ClampedToZero));
      Assert.Equal(2f, speed(CarSprites.AnimatorClampType.Mirrored), 4);
      a.animationMaxSpeed = 1.5f;
      // animationMaxSpeed 1.5 limits the negative side too: -2 becomes -1.5.
      Assert.Equal(-1.5f, speed(CarSprites.AnimatorClampType.NonClamped));
      a.stopAnimationWhenReleased = true;
      // With stopAnimationWhenReleased, speed is 0 when not driving, even when mirrored.
      Assert.Equal(0f, speed(CarSprites.AnimatorClampType.Mirrored, BaseCar.DriveMode.Nothing));
      a.inMenuUpdate();
      Assert.Equal(1f, a.animator.GetFloat("speed"));

      var s = Scene.add<CarAnimationWithSkeletonAnimation>();
      s.skeletonAnimation = s.gameObject.AddComponent<SkeletonAnimation>();
      s.animatorSpeedType = CarSprites.AnimatorSpeedType.BodyVelocityX;
      s.animatorSpeedRatio = 0.01f;
      s.update(c, F.none<CarAudioPlayer>(), BaseCar.DriveMode.AccelerateForward, 0);
      // BodyVelocityX reads the body's x velocity instead: 300 × 0.01 = 3.
      Assert.Equal(3f, s.skeletonAnimation.timeScale, 4);
    }

    static MaterialColorData col(Color overlay, Color multiply) =>
      new MaterialColorData().set("_overlay", overlay).set("_multiply", multiply);
    static T so<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

    [Fact]
    public void single_and_double_colours_cached_materials_and_spine_slots() {
      var f = so<CarMaterialFactory>().set("spriteShader", Shader.Find("sprite")).set("spineShader", Shader.Find("spine"));
      var part = Scene.add<CarPartSpritesBase>();
      SpriteRenderer p = Scene.add<SpriteRenderer>("p", part.transform), s = Scene.add<SpriteRenderer>("s", part.transform);
      var spine = Scene.add<ColorableFragmentsSpine>("spine", part.transform);
      var sr = spine.gameObject.AddComponent<SkeletonRenderer>();
      var atlasMat = new Material(Shader.Find("atlas")) { mainTexture = new Texture2D(1, 1) };
      var atlas = so<AtlasAsset>();
      atlas.materials = new[] { atlasMat };
      sr.skeletonDataAsset = so<SkeletonDataAsset>();
      sr.skeletonDataAsset.atlasAssets = new[] { atlas };
      sr.skeletonDataAsset.slotNames = new[] { "body", "trim", "wheel" };
      spine.set("skeletonRenderer", sr)
        .set("primaryColorFragments", new[] { new ColorableFragmentsSpine.SpineFragment { targetSlot = "body" } })
        .set("secondaryColorFragments", new[] { new ColorableFragmentsSpine.SpineFragment { targetSlot = "trim" } });
      part.set("_primaryColorFragments", new[] { p }).set("_secondaryColorFragments", new[] { s }).set("_spineFragments", new[] { spine });
      Color R = new Color(1, 0, 0, 1), B = new Color(0, 0, 1, 1), G = new Color(.5f, .5f, .5f, 1);
      MaterialColorData red = col(R, Color.white), blue = col(B, G);
      Slot slot(string name) => sr.skeleton.FindSlot(name);
      // The wheel slot gets non-default colours although no fragment targets it, so the test can
      // see them undone later.
      slot("wheel").r = slot("wheel").g2 = 0.3f;

      so<SingleColorData>().set("_color", red).applyTo(part, f);
      var redMat = p.sharedMaterial;
      // Single colour: both renderers share one material whose _Color is the overlay and _Color2
      // is the multiply colour.
      Assert.Same(redMat, s.sharedMaterial);
      Assert.Equal(R, redMat.GetColor("_Color"));
      Assert.Equal(Color.white, redMat.GetColor("_Color2"));
      Host.step();
      Assert.True(sr.tintBlack);
      Assert.Equal(1f, slot("trim").r2);

      so<DoubleColorData>().set("_primaryColor", red).set("_secondaryColor", blue).applyTo(part, f);
      // The primary gets the very same red material again, so materials for equal colour data are
      // reused.
      Assert.Same(redMat, p.sharedMaterial);
      Assert.Equal(B, s.sharedMaterial.GetColor("_Color"));
      Assert.Equal(G, s.sharedMaterial.GetColor("_Color2"));
      Host.step();
      // Per slot, the dark colour (r2, b2) holds the overlay and the light colour (g) the
      // multiply: body is red over white, trim is blue over grey 0.5.
      Assert.True(slot("body").r2 == 1 && slot("body").b2 == 0 && slot("body").g == 1);
      Assert.True(slot("trim").r2 == 0 && slot("trim").b2 == 1 && slot("trim").g == 0.5f);
      // The untargeted wheel slot ends with no dark colour and r = 1, undoing the 0.3 set above.
      Assert.True(slot("wheel").r2 + slot("wheel").g2 + slot("wheel").b2 == 0 && slot("wheel").r == 1);
      // The atlas material is overridden by a new one with the spine shader and the atlas texture,
      // and it is the only material rendered.
      var shaded = sr.CustomMaterialOverride[atlasMat];
      Assert.NotSame(f.spineMaterial, shaded);
      Assert.Equal("spine", shaded.shader.name);
      Assert.Same(atlasMat.mainTexture, shaded.mainTexture);
      Assert.Same(shaded, sr.renderedMaterials.Single());
    }

    [Fact]
    public void part_sprites_states_emission_animations_and_sorting_orders() {
      var c = car<Car>(out _, out _);
      var ps = Scene.add<CarPartSprites>();
      var fx = Scene.add<ParticleSystem>("fx", ps.transform);
      var extra = new GameObject("extra");
      var trail = Scene.add<TrailDrawer>("trail", ps.transform);
      var line = trail.gameObject.AddComponent<LineRenderer>();
      trail.set("_line", line).gameObject.SetActive(false);
      var anim = Scene.add<CarAnimationWithAnimator>("anim", ps.transform);
      anim.animator = anim.gameObject.AddComponent<Animator>();
      anim.animatorSpeedType = CarSprites.AnimatorSpeedType.BodyVelocityX;
      anim.animatorSpeedRatio = 1;
      ps.set("particleSystems", new[] { fx }).set("carAnimations", new CarAnimationBase[] { anim })
        .set("emitWhileOnlyMovingForward", true).set("emissionRateBasedOnSpeed", true).set("emissionRateModifier", 2f);
      arr(ps, "_goStateOverrides", new object[] { "_gameObject", extra, "_enabledInCustomization", false, "_enabledInPlayscreen", false });
      arr(ps, "_trailDrawerDatas", new object[] { "_trailDrawer", trail });

      ps.init();
      // init turns the particles and extra off; after one step the particles are active, emitting
      // and playing.
      Assert.False(fx.gameObject.activeSelf || fx.emission.enabled || extra.activeSelf);
      Host.step();
      Assert.True(fx.gameObject.activeSelf && fx.emission.enabled && fx.isPlaying);
      ps.initUi();
      Assert.True(extra.activeSelf);
      ps.customizationUiInit();
      // extra is off in customization, as its override says, and the trail is shown there.
      Assert.True(!extra.activeSelf && trail.gameObject.activeSelf);
      Host.steps(2, 0.1f);
      Assert.Equal(new Vector3(-3, 0, 0), line.GetPosition(0));

      // Velocity (3, 4) has magnitude 5, so the emission rate is 5 × 2 = 10, while the animator,
      // reading only x at ratio 1, gets 3.
      c.body.velocity = new Vector2(3, 4);
      ps.lateUpdate(c, F.none<CarAudioPlayer>(), BaseCar.DriveMode.AccelerateForward, 0);
      Assert.True(fx.emission.enabled);
      Assert.Equal(10f, fx.emission.rateOverTime.constant);
      Assert.Equal(3f, anim.animator.GetFloat("speed"));
      // With emitWhileOnlyMovingForward on, not driving forward stops emission.
      ps.lateUpdate(c, F.none<CarAudioPlayer>(), BaseCar.DriveMode.Nothing, 0);
      Assert.False(fx.emission.enabled);

      line.sortingOrder = 3;
      SpriteRenderer a = Scene.add<SpriteRenderer>("a", ps.transform), b = Scene.add<SpriteRenderer>("b", fx.transform);
      a.sortingOrder = 5;
      b.sortingOrder = 8;
      // Orders 3, 5 and 8 become 10, 12 and 15: the lowest moves to the start value 10 and the
      // gaps are kept. The call returns 16, one past the highest, and b, nested under fx, gets
      // layer 7.
      Assert.Equal(16, ps.remapSortingOrders(7.some(), 10));
      Assert.Equal(new[] { 10, 12, 15 }, new Renderer[] { line, a, b }.Select(x => x.sortingOrder));
      Assert.Equal(7, b.sortingLayerID);
    }

    [Fact]
    public void part_sprites_load_by_guid_and_colours_join_palettes() {
      var guid = Guid.NewGuid();
      var wheel = so<WheelPartBinding>().set("_guid", guid.ToByteArray()).set("_type", so<WheelType>());
      var reference = so<CarPartSpritesReference>();
      reference.reference = Scene.prefab<CarPartSprites>();
      // The guid, stored as bytes in the binding, names the resource path CarParts/<guid> that
      // loadSync is expected to read.
      Host.setResource("CarParts/" + guid, reference);
      Assert.Same(reference.reference, wheel.partLoader.loadSync());

      SingleColorData c1 = so<SingleColorData>(), c2 = so<SingleColorData>(), c3 = so<SingleColorData>();
      var d1 = so<DoubleColorData>();
      wheel.set("_colorPalettes", new ColorPalette[] {
        so<SingleColorPalette>().set("_colors", new[] { c1, c2 }), so<DoubleColorPalette>().set("_colors", new[] { d1 })
      }).set("_additionalColors", new ColorData[] { c3 });
      // allColors lists the palettes' colours in palette order, single then double, followed by
      // the additional colours.
      Assert.Equal(new ColorData[] { c1, c2, d1, c3 }, wheel.allColors);

      var character = so<CharacterPartBinding>().set("_type", so<RemovableCarPartType>().set("_removable", true));
      // A WheelType is not removable; a RemovableCarPartType with _removable set to true is.
      Assert.False(wheel.type.removable);
      Assert.True(character.type.removable);
    }
  }
}
