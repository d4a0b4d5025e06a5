/*
 * Drives a car part's particle systems, trails, animations and per-screen object states across
 * three contexts: customization, play and other UI. Each context has its own setup method.
 * customizationUiInit and init restart particles one frame later and apply the matching flags of
 * the state overrides; initUi only applies the overrides. During play, lateUpdate changes emission
 * from the drive mode and speed, then forwards the frame to every animation. In menus,
 * inMenuUpdate ticks the animations and, if a UI override is set, reshapes emission and pushes
 * live particles.
 */
using System;
using AdvancedInspector;
using Assets.Code.CarVisuals;
using Assets.Code.Cars.assets;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.unity_serialization;
using UnityEngine;
using JetBrains.Annotations;
using UnityEngine.Events;

namespace Assets.Code.Cars.Customizable {
  public class CarPartSprites : CarPartSpritesBase {
    const string PARTICLE_TRAIL_GROUP = "Particles and Trails";
    const string MIGRATION = "Migrate this";

    /// <summary>
    /// Each animation gets the drive state every frame from lateUpdate and a menu tick from
    /// inMenuUpdate.
    /// </summary>
    [SerializeField, Tab(EditorTab.Runtime)] CarAnimationBase[] carAnimations;
    
    /// <summary>
    /// When set, lateUpdate turns emission on only in the AccelerateForward drive mode and off in
    /// every other mode.
    /// </summary>
    [SerializeField, Group(PARTICLE_TRAIL_GROUP), Tab(EditorTab.Runtime)]
    bool emitWhileOnlyMovingForward;
    /// <summary>
    /// When set, lateUpdate replaces the emission rate each frame with body speed times
    /// emissionRateModifier. The inspector shows the modifier only while this flag is on.
    /// </summary>
    [SerializeField, Group(PARTICLE_TRAIL_GROUP), Tab(EditorTab.Runtime)] bool emissionRateBasedOnSpeed;
    [SerializeField, Group(PARTICLE_TRAIL_GROUP), Tab(EditorTab.Runtime), Inspect(nameof(useEmissionRateBasedOnSpeed))]
    float emissionRateModifier = 1;
    bool useEmissionRateBasedOnSpeed => emissionRateBasedOnSpeed;

    [NotNull, SerializeField, Tooltip("Particles that will be enabled on next frame"), Group(PARTICLE_TRAIL_GROUP), Tab(EditorTab.Runtime)]
    ParticleSystem[] particleSystems = F.emptyArray<ParticleSystem>();
    
    [NotNull, SerializeField, Group(PARTICLE_TRAIL_GROUP), Tab(EditorTab.Runtime)]
    UITrailData[] _trailDrawerDatas = F.emptyArray<UITrailData>();
    
    [NotNull, SerializeField, Help(
      HelpType.Warning, "onInitialize is not used anymore, use _goStateOverrides"
    ), Group(MIGRATION)]
    UnityEvent onInitialize = new UnityEvent();

    /// <summary>
    /// Holds one object's active flag for each of three screens. Each init method applies the
    /// matching flag, so whichever of init, initUi or customizationUiInit ran last decides the
    /// state.
    /// </summary>
    [Serializable]
    class GameObjectStateHandler {
      [SerializeField, NotNull] GameObject _gameObject;
      [SerializeField, Help(HelpType.Info, "Enabled in all game UI, except customization screen.")]
      bool _enabledInUI = true;
      [SerializeField] public bool _enabledInCustomization = true;
      [SerializeField] public bool _enabledInPlayscreen = true;

      public void initUI() => _gameObject.SetActive(_enabledInUI);
      public void initCarCustomization() => _gameObject.SetActive(_enabledInCustomization);
      public void initPlayScreen() => _gameObject.SetActive(_enabledInPlayscreen);

      public GameObject gameObject => _gameObject;
      public bool enabledInUI => _enabledInUI;
      public bool enabledInCustomization => _enabledInCustomization;
      public bool enabledInPlayscreen => _enabledInPlayscreen;
    }

    /// <summary>
    /// Optional menu-only tuning read by inMenuUpdate: a multiplier for the emission rate and a
    /// velocity added to the live particles.
    /// </summary>
    [Serializable]
    class UIParticlesData {
      [SerializeField] private float _rateOverTimeMultiplier = 5;
      [SerializeField] private Vector3 _movement = new Vector3(-5, 0, 0);

      public float rateOverTimeMultiplier => _rateOverTimeMultiplier;
      public Vector3 movement => _movement;
    }
    
    /// <summary>
    /// These concrete subclasses close the generic UnityOption so that Unity's serializer can store
    /// it as a field.
    /// </summary>
    [Serializable]
    class UnityOptionUIParticlesdData : UnityOption<UIParticlesData> { }

    [Serializable]
    public class UnityOptionMotoCharacterBinding : UnityOption<MotoCharacterBinding> { }

    /// <summary>
    /// Only customizationUiInit applies these, forcing the drawer to move at this world speed.
    /// </summary>
    [Serializable]
    class UITrailData {
      [SerializeField] Vector3 _uiTrailWorldSpeed = new Vector3(-30, 0, 0);
      [NotNull, SerializeField] TrailDrawer _trailDrawer;

      public Vector3 uiTrailWorldSpeed => _uiTrailWorldSpeed;
      public TrailDrawer trailDrawer => _trailDrawer;
    }
    
    [SerializeField, NotNull, Group(PARTICLE_TRAIL_GROUP), Tab(EditorTab.Runtime)] UnityOptionUIParticlesdData _particlesUiOverride;
    [SerializeField, NotNull, Tab(EditorTab.Runtime)] UnityOptionMotoCharacterBinding _motoCharacterBinding;

    [NotNull, SerializeField, Help(HelpType.Info, "Used when different gameobject state is needed in UI/PlayScreen.")]
    GameObjectStateHandler[] _goStateOverrides = F.emptyArray<GameObjectStateHandler>();

    [SerializeField, Help(HelpType.Info, "Used when additional initialization is needed."), Tab(EditorTab.Runtime)]
    CarPartInitializer[] _additionalInitializers;

    /// <summary>
    /// Particles restart a frame later, trails are switched on at their UI speed, and each override
    /// applies its customization flag.
    /// </summary>
    public void customizationUiInit() {
      foreach (var particles in particleSystems) {
        var emission = particles.emission;
        emission.enabled = false;
        particles.gameObject.SetActive(false);
        // Emission is held off and the object hidden now. The callback, tied to this component,
        // restores both and starts playback on the next frame.
        ASync.NextFrame(this, () => {
          particles.gameObject.SetActive(true);
          emission.enabled = true;
          particles.Play();
        });
      }

      foreach (var t in _trailDrawerDatas) {
        t.trailDrawer.gameObject.SetActive(true);
        t.trailDrawer.setForcedWorldSpeed(t.uiTrailWorldSpeed);
      }

      foreach (var target in _goStateOverrides) target.initCarCustomization();
    }

    /// <summary>
    /// Uses the same one-frame particle restart as customizationUiInit, but leaves trails as they
    /// are and applies each override's play-screen flag.
    /// </summary>
    public void init() {
      foreach (var particles in particleSystems) {
        var emission = particles.emission;
        emission.enabled = false;
        particles.gameObject.SetActive(false);
        ASync.NextFrame(this, () => {
          particles.gameObject.SetActive(true);
          emission.enabled = true;
          particles.Play();
        });
      }

      foreach (var target in _goStateOverrides) target.initPlayScreen();
    }

    /// <summary>
    /// Only the state overrides change; particles and trails are left untouched.
    /// </summary>
    public void initUi() {
      foreach (var target in _goStateOverrides) target.initUI();
    }

    /// <summary>
    /// The two particle flags act independently. Example with emissionRateBasedOnSpeed on: a body
    /// speed of 10 and a modifier of 1.5 give a constant rate of 15 per second.
    /// </summary>
    public void lateUpdate(BaseCar car, Option<CarAudioPlayer> maybeCarAudio, BaseCar.DriveMode driveMode, int lastWheelCollision) {
      foreach (var fx in particleSystems) {
        var emission = fx.emission;
        if (emitWhileOnlyMovingForward) emission.enabled = driveMode == BaseCar.DriveMode.AccelerateForward;
        if (emissionRateBasedOnSpeed) emission.rateOverTime = new ParticleSystem.MinMaxCurve(car.body.velocity.magnitude * emissionRateModifier);
      }

      foreach (var animation in carAnimations) {
        animation.update(car, maybeCarAudio, driveMode, lastWheelCollision);
      }
    }

    public void inMenuUpdate() {
      foreach (var carAnimation in carAnimations) {
        carAnimation.inMenuUpdate();
      }

      foreach (var particles in particleSystems) {
        var emission = particles.emission;
        // The option yields its value at most once. Without an override nothing below runs, and
        // the particles keep their own settings.
        foreach (var data in _particlesUiOverride.value) {
          // The buffer is sized to maxParticles so GetParticles can copy every live particle. A
          // new buffer is allocated on each call.
          var newParticles = new ParticleSystem.Particle[particles.main.maxParticles];
          var rateOverTime = emission.rateOverTime;
          // Rate becomes the multiplier times the distance-rate curve evaluated at 0.7. For
          // example, a multiplier of 5 and a curve value of 2 give a constant 10 per second.
          rateOverTime.constant = data.rateOverTimeMultiplier * emission.rateOverDistance.Evaluate(0.7f);
          rateOverTime.mode = ParticleSystemCurveMode.Constant;
          emission.rateOverTime = rateOverTime;
          var amountOfParticles = particles.GetParticles(newParticles);
          for (int i = 0; i < amountOfParticles; i++) {
            // movement is added on every call, so its share of the velocity keeps growing each
            // frame while the particle lives.
            newParticles[i].velocity += data.movement;
          }
          particles.SetParticles(newParticles, amountOfParticles);
        }
      }
    }

    public UnityOptionMotoCharacterBinding motoCharacterBinding => _motoCharacterBinding;
    public CarPartInitializer[] additionalInitializers => _additionalInitializers;
  }
}
