/*
 * Skateboard vehicle that adds rail detection, self-righting tilt limits and state-driven sound to
 * the base car. init sets up three subscriptions. Left-wheel collisions record the rail tag and a
 * per-step railing flag. Trigger hits on obstacles push obstacleHit. A fixed-step countdown stops
 * the continuous sound after a delay. updatePhysicsInner publishes velocity and the railing flag,
 * while soundControl, given the previous and current animation states, chooses one-shot and
 * looping sounds that share currentSound with pauseSounds.
 */
using System;
using static Assets.Code.BaseCar;
using Assets.Code.Utils;
using AdvancedInspector;
using static Assets.Code.WorldBinding;
using JetBrains.Annotations;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using unity_setting_handles;
using UnityEngine;
using Cars = Assets.Code.Cars;

public class SkateboardCar : Assets.Code.Car
{
    /// <summary>
    /// Number of onFixedUpdate ticks a request to silence the continuous sound waits; a new sound
    /// requested within that window cancels the stop, so brief gaps between states do not cut the
    /// loop.
    /// </summary>
    private const int DISABLE_RAIL_SOUND_AFTER_FRAMES = 4;

    [SerializeField] GameObject[] disableWhileFellDown;
    [SerializeField] GameObject[] enableWhileInvulnerable;
    [TextField(TextFieldType.Tag), SerializeField] string[] railingTags;

    [NotNull, SerializeField] Assets.modules.module_sounds.SoundEffectPlayer jumpSound;
    [SerializeField, NotNull] Assets.modules.module_sounds.SoundEffectPlayer landSound;
    [NotNull, SerializeField] Assets.modules.module_sounds.ContinuousSoundPlayer ridingSound;
    [NotNull, SerializeField] TagRailSound[] railSounds;

    [Serializable]
    struct TagRailSound
    {
        [NotNull, SerializeField] Assets.modules.module_sounds.ContinuousSoundPlayer _railSound;
        [TextField(TextFieldType.Tag), SerializeField] string _tag;
        
        public Assets.modules.module_sounds.ContinuousSoundPlayer railSound => _railSound;
        public string tag => _tag;
    }

    [SerializeField] float maxTiltAngle = 45.0f;

    /// <summary>
    /// The looping player last started by realSetNewContinuousSound; None when silent.
    /// </summary>
    Option<Assets.modules.module_sounds.ContinuousSoundPlayer> currentSound = Option<Assets.modules.module_sounds.ContinuousSoundPlayer>.None;
    /// <summary>
    /// Ticks remaining before the pending stop; 0 means no stop is pending.
    /// </summary>
    int disableRailSoundAfterFrames;

    readonly IRxRef<bool> _isRailing = new RxRef<bool>(false);
    public IRxVal<bool> isRailing => _isRailing;

    readonly IRxRef<float> _carVelocity = new RxRef<float>(0.0f);
    readonly Subject<Unit> _obstacleHit = new Subject<Unit>();

    public IRxVal<float> carVelocity => _carVelocity;
    public com.tinylabproductions.TLPLib.Reactive.IObservable<Unit> obstacleHit => _obstacleHit;

    /// <summary>
    /// Tag of the last railing collider the left wheel touched, reset to None when it touches
    /// anything else; used to pick a per-tag rail sound.
    /// </summary>
    readonly IRxRef<Option<string>> railTag = RxRef.a(Option<string>.None);
    /// <summary>
    /// Set by collision callbacks and consumed in updatePhysicsInner, so isRailing reflects only
    /// contacts reported since the previous physics update.
    /// </summary>
    bool railingThisFrame;

    public override void init(bool realPlayer, Option<PlayerHp> startingHealth, Option<CarInitData> carInitData)
    {
        base.init(realPlayer, startingHealth, carInitData);
        // Only the left wheel's contacts decide railing.
        leftWheel.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay
            .subscribe(gameObject, c =>
            {
                if (checkRailing(c))
                {
                    railTag.value = c.transform.tag.some();
                    railingThisFrame = true;
                }
                else railTag.value = Option<string>.None;
            });
        carTrigger.subscribe(gameObject, c =>
        {
            if (c.CompareTag(Tags.skateboard_obstacle))
            {
                _obstacleHit.push(F.unit);
            }
        });
        this.onFixedUpdate.subscribe(gameObject, _ =>
        {
            // Counts down a pending stop; reaching exactly zero stops the current sound, and a
            // counter already at zero does nothing.
            if(disableRailSoundAfterFrames > 0)
            {
                disableRailSoundAfterFrames -= 1;
                if (disableRailSoundAfterFrames == 0)
                    realSetNewContinuousSound(F.none<Assets.modules.module_sounds.ContinuousSoundPlayer>());
            }
        });
    }

    bool checkRailing(Collision2D collision)
    {
        var isRailing = false;
        foreach (var tag in railingTags)
        {
            if (collision.collider.CompareTag(tag))
            {
                isRailing = true;
                break;
            }
        }
        return isRailing;
    }

    protected override void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir)
    {
        // Tilt is passed to the base as 0 so the base does not apply it; it is applied below
        // through handleTilt, and only within the angle limits.
        base.updatePhysicsInner(driveMode, 0, wheelsInAir);
        _carVelocity.value = body.velocity.magnitude;
        
        // Incase the car flips upside down, rotate automatically
        var carAngle = body.transform.eulerAngles.z;

        // eulerAngles.z lies in [0, 360); anything from 90 through 270 degrees counts as flipped,
        // e.g. 120 is flipped and 300 is not.
        flippedOver = !(carAngle < 90.0f || carAngle > 270.0f);

        // Past the tilt limit, half the tilt strength pushes back toward upright: with
        // maxTiltAngle 45, an angle of 60 gets negative torque and 300 (below 315) gets positive
        // torque; the player's tilt is applied only inside the limits.
        if (carAngle < 180.0f && carAngle > maxTiltAngle)
        {
            body.AddTorque(-tiltStrength * 0.5f);
        }
        else if (carAngle > 180.0f && carAngle < 360.0f - maxTiltAngle)
        {
            body.AddTorque(tiltStrength * 0.5f);
        }
        else
        {
            handleTilt(tilt, tiltStrength, maxTiltSpeed, body, carAngle > 90.0f || carAngle < maxTiltAngle, carAngle < 270.0f || carAngle > 360.0f - maxTiltAngle);
        }
        // Publish this step's railing result, then clear it so the next step starts fresh.
        _isRailing.value = railingThisFrame;
        railingThisFrame = false;

    }

    public void setKnockedDownState(bool isKnockedDown)
    {
        foreach(GameObject go in disableWhileFellDown)
        {
            go.SetActive(!isKnockedDown);
        }
    }
    
    public void setInvulnerabilityState(bool isInvulnerable)
    {
        foreach (GameObject go in enableWhileInvulnerable)
        {
            go.SetActive(isInvulnerable);
        }
    }

    public void soundControl(Cars.SkateboardAnimState prevState, Cars.SkateboardAnimState currentState)
    {
        // Handle sfx
        if(justLanded(prevState, currentState))
        {
            landSound.play();
        }
        else if (currentState == Cars.SkateboardAnimState.Jumping)
        {
            jumpSound.play();
        }
        // Handle continuous ridding/rail-grinding sfx
        switch (currentState)
        {
            // Riding loops the riding sound; jumping and grinding use the sound registered for the
            // current rail tag, falling back to the riding sound when there is no tag or no match;
            // any other state requests a delayed stop.
            case Cars.SkateboardAnimState.Riding:
                trySetNewContinuousSound(ridingSound.some());
                break;
            case Cars.SkateboardAnimState.Jumping:
            case Cars.SkateboardAnimState.RailGrind:
                trySetNewContinuousSound(
                    railTag.value.flatMap(tryGetRailSound).getOrElse(ridingSound)
                .some());
                break;
            default:
                trySetNewContinuousSound(Option<Assets.modules.module_sounds.ContinuousSoundPlayer>.None);
                break;
        }
    }

    /// <summary>
    /// A landing is a change out of Falling into KnockedDown or into any state declared at or
    /// before RailGrind, so this depends on the enum's declaration order.
    /// </summary>
    private bool justLanded(Cars.SkateboardAnimState prevState, Cars.SkateboardAnimState currentState) => 
        prevState == Cars.SkateboardAnimState.Falling &&
        (currentState <= Cars.SkateboardAnimState.RailGrind ||
            currentState == Cars.SkateboardAnimState.KnockedDown);

    /// <summary>
    /// Returns the first entry whose tag matches exactly, or None if no entry matches.
    /// </summary>
    Option<Assets.modules.module_sounds.ContinuousSoundPlayer> tryGetRailSound(string tag) => 
        railSounds.collectFirst(tagSound => 
            (tagSound.tag == tag).opt(tagSound.railSound)
        );

    void trySetNewContinuousSound(Option<Assets.modules.module_sounds.ContinuousSoundPlayer> newSound)
    {
        if (newSound.isSome)
        {
            // Zeroing the counter cancels any pending stop before switching.
            disableRailSoundAfterFrames = 0;
            realSetNewContinuousSound(newSound);
        }
        else
        {
            disableRailSoundAfterFrames = DISABLE_RAIL_SOUND_AFTER_FRAMES;
        }
    }

    void realSetNewContinuousSound(Option<Assets.modules.module_sounds.ContinuousSoundPlayer> newSound)
    {
        // Stops the old player and starts the new one even when they are the same, then records
        // the new one.
        foreach (var sound in currentSound) sound.stop();
        foreach (var sound in newSound) sound.play();
        currentSound = newSound;
    }

    public void pauseSounds(bool isPaused)
    {
        // Only toggles playback; currentSound is kept, so unpausing restarts the same loop.
        foreach (var sound in currentSound)
        {
            if (isPaused) sound.stop();
            else sound.play();
        }
    }
}
