/*
 * Drives the on-screen feedback for a block action: a radial progress image, per-tool sprites and
 * effects, looping scale and swing animations on the block being mined, and inspector-assigned
 * event lists. The MonoBehaviour only holds this configuration, and the nested Init class does the
 * runtime work on top of it. A caller typically calls invokeStart, startBreakingIndicator,
 * updatePercentage and startMiningVFX, then ends with invokeCompletion. That last call fires the
 * matching event list, stops the tool effect, fades or hides the indicator and undoes the mining
 * animation. Init keeps two pieces of state: the last started tool effect and the block currently
 * being animated.
 */
using System;
using System.Linq;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using Code.Blocks.MinecraftUpgradables;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Components.Forwarders;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Logger;
using com.tinylabproductions.TLPLib.Reactive;
using com.tinylabproductions.TLPLib.Tween.fun_tween;
using com.tinylabproductions.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Blocks {
  /// <summary>
  /// Shows helpInformation at the top of this component in the inspector, describing when each
  /// completion event list fires.
  /// </summary>
  [Help(
    HelpType.Information,
    HelpPosition.Top,
    BlockActionIndicator.helpInformation
  )]
  public class BlockActionIndicator : MonoBehaviour, IMB_Awake {
    const string helpInformation =
      "OnActionCompleted is called when an action is completed successfully\n"
      +"OnActionCancelled is called when the player lifts up the finger\n"
      +"OnActionInvalid is called when the player tries to mine unminable block, is out of blocks to place, etc\n"
      +"OnActionInterrupted is called when an action is interrupted with a new action\n"
      +"I.E. the player moves touch from one spot to another and starts a new action";

    /// <summary>
    /// Hidden in Awake; shown by startBreakingIndicator and hidden again when an action ends or the
    /// fade-out finishes.
    /// </summary>
    [SerializeField, NotNull] GameObject breakingIndicatorGameObject;
    [SerializeField, NotNull] Image breakingIndicatorImage;

    [SerializeField, NotNull] WhileMiningVFX whileMiningVfx;

    /// <summary>
    /// Holds a default block scale animation plus per-block-type bindings; startMiningVFX uses the
    /// first binding whose block type matches the mined block.
    /// </summary>
    [Serializable] class WhileMiningVFX {
      [Serializable]
      public class TweenParameters {
        [SerializeField] Vector3 _startValue, _endValue;
        /// <summary>
        /// Length of one scale leg in seconds, defaulting to 1.
        /// </summary>
        [SerializeField] float _duration = 1;

        public override string ToString() => $"{_startValue} to {_endValue}: {_duration}s";

        public Vector3 startValue => _startValue;
        public Vector3 endValue => _endValue;
        public float duration => _duration;
      }

      [Serializable]
      public class BlockBindingParameters {
        /// <summary>
        /// Relies on Unity's object-to-bool conversion, so an unassigned or destroyed block type
        /// prints "Empty".
        /// </summary>
        public override string ToString() => _blockType ? $"Block type: {_blockType.name}" : "Empty";

        [SerializeField, NotNull] BlockType _blockType;
        /// <summary>
        /// Every particle system here is played on each tool impact with a block of this type.
        /// </summary>
        [SerializeField, NotNull] ParticleSystem[] _particles = F.emptyArray<ParticleSystem>();
        [SerializeField, NotNull, CreateDerived] CodeEvent[] _onImpact = F.emptyArray<CodeEvent>();
        /// <summary>
        /// When set, replaces the default scale tween for this block type only.
        /// </summary>
        [SerializeField]
        UnityOptionScaleTweenParameters _overrideScaleTween = new UnityOptionScaleTweenParameters();

        /// <summary>
        /// A concrete non-generic subclass so Unity can serialize the generic option field.
        /// </summary>
        [Serializable] public class UnityOptionScaleTweenParameters : UnityOption<TweenParameters> {}

        public BlockType blockType => _blockType;
        public ParticleSystem[] particles => _particles;
        public CodeEvent[] onImpact => _onImpact;
        public UnityOptionScaleTweenParameters overrideScaleTween => _overrideScaleTween;
      }

      [SerializeField, Help(
        HelpType.Information,
        "Tween used here scales mined blocks transform specified in \"SpriteParent\" field." +
        "It uses forever yoyo loop."
      )] TweenParameters _scaleTweenParameters;

      [SerializeField] BlockBindingParameters[] _blockBindingParameters;

      public TweenParameters scaleTweenParameters => _scaleTweenParameters;
      public BlockBindingParameters[] blockBindingParameters => _blockBindingParameters;
    }

    /// <summary>
    /// Keeps the progress indicator hidden until an action starts showing it.
    /// </summary>
    public void Awake() => breakingIndicatorGameObject.SetActive(false);

    /// <summary>
    /// Each event list below is fired by Init: onActionStart in invokeStart, the other four by
    /// invokeCompletion according to the completion state.
    /// </summary>
    [SerializeField, NotNull, CreateDerived] CodeEvent[] onActionStart = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] onActionCompleted = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] onActionCancelled = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] onActionInvalid = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] onActionInterrupted = CodeEvent.empty;

    /// <summary>
    /// One effect per mining tool, chosen by getVisualEffect; their sprites are replaced whenever
    /// the matching upgrade level changes.
    /// </summary>
    [SerializeField, NotNull] VisualMineEffect pickaxe, axe, shovel, waterBucket, lavaBucket;

    public class Init : IDisposable {
      /// <summary>
      /// Disposing only undoes the mining animation; the constructor's subscriptions are tied to
      /// the backing GameObject instead.
      /// </summary>
      public void Dispose() {
        stopMiningVFX();
      }

      readonly BlockActionIndicator backing;
      readonly TweenManager breakingIndicatorFadeOutTween;
      /// <summary>
      /// Set by invokeStart and not cleared by invokeCompletion, so it keeps the last started tool
      /// effect.
      /// </summary>
      Option<VisualMineEffect> visualEffect = Option<VisualMineEffect>.None;
      /// <summary>
      /// Holds the tweens and destroy subscription for the block currently animated, so
      /// stopMiningVFX can stop them and restore its scale.
      /// </summary>
      Option<BlockBeingMined> maybeBlockBeingMined = Option<BlockBeingMined>.None;

      public Init(BlockActionIndicator backing, MinecraftUpgradeModels upgradeModels) {
        this.backing = backing;

        // Pairs each upgrade model with its tool effect and maps the model's level stream to
        // (level, effect) pairs. Each emitted pair sets that effect's sprite to the level's
        // visual, for as long as the backing GameObject lives.
        new[] {
          F.t(upgradeModels.pickaxe, backing.pickaxe),
          F.t(upgradeModels.axe, backing.axe),
          F.t(upgradeModels.shovel, backing.shovel),
          F.t(upgradeModels.waterBucket, backing.waterBucket),
          F.t(upgradeModels.lavaBucket, backing.lavaBucket)
        }
          .map(tpl => {
            var (model, effect) = tpl;
            return model.currentLevel.map(level => F.t(level, effect));
          })
          .joinAll()
          .subscribe(
            backing.gameObject,
            tpl => {
              var (currentLevel, effect) = tpl;
              effect.spriteRenderer.sprite = currentLevel.data.visual;
            }
          );

        // Inserts the alpha fade at 0.25 s, lasting 0.25 s, so the indicator stays fully visible
        // for 0.25 s and is gone after 0.5 s.
        breakingIndicatorFadeOutTween = TweenTimeline
                                       .builder()
                                       .insert(
                                         0.25f,
                                         Tweener.tweenColorAlpha(backing.breakingIndicatorImage, 1, 0, Eases.linear, 0.25f)
                                       )
                                       .build()
                                       .managed(TweenTime.OnUpdate);

        // Hiding on tween end turns the fade into a full dismissal of the indicator.
        breakingIndicatorFadeOutTween.onEnd.subscribe(
          backing.gameObject, _ => stopBreakingIndicator()
        );
      }

      /// <summary>
      /// Remembers the chosen effect so invokeCompletion can call onStop on the same effect later.
      /// </summary>
      public void invokeStart(MiningTools.MiningTool itemType) {
        backing.onActionStart.invoke();
        var effect = getVisualEffect(itemType);
        effect.onStart.invoke();
        visualEffect = effect.some();
      }

      public void invokeCompletion(CompletionState completionState) {
        switch (completionState) {
          case CompletionState.Completed:
            backing.onActionCompleted.invoke();
            break;
          case CompletionState.Cancelled:
            backing.onActionCancelled.invoke();
            break;
          case CompletionState.Invalid:
            backing.onActionInvalid.invoke();
            break;
          case CompletionState.Interrupted:
            backing.onActionInterrupted.invoke();
            break;
          // Reached only for values cast from bytes outside the four declared states.
          default:
            throw new ArgumentOutOfRangeException(nameof(completionState), completionState, null);
        }

        // The loop body runs only when an effect was started, since iterating an empty option does
        // nothing.
        foreach (var effect in visualEffect) effect.onStop.invoke();

        // Only a cancel, when the finger is lifted, fades the indicator out; every other outcome
        // hides it at once.
        if (completionState == CompletionState.Cancelled) breakingIndicatorFadeOutTween.play();
        else stopBreakingIndicator();

        stopMiningVFX();
      }

      /// <summary>
      /// Image.fillAmount works in the 0 to 1 range, so the percentage value is written straight
      /// through.
      /// </summary>
      public void updatePercentage(Percentage p)
        => backing.breakingIndicatorImage.fillAmount = p.value;

      public void startBreakingIndicator() {
        // Stopping a pending fade first prevents its end callback from hiding the indicator that
        // is about to be shown.
        breakingIndicatorFadeOutTween.stop();
        backing.breakingIndicatorGameObject.SetActive(true);
        backing.breakingIndicatorImage.fillAmount = 0;
        // Alpha is reset because an earlier fade may have left the image fully transparent.
        backing.breakingIndicatorImage.color = backing.breakingIndicatorImage.color.withAlpha(1);
      }

      void stopBreakingIndicator() => backing.breakingIndicatorGameObject.SetActive(false);

      /// <summary>
      /// When no binding matches the block's type, nothing is animated and nothing is recorded.
      /// </summary>
      public void startMiningVFX(Block block, MiningTools.MiningTool activeTool) {
        var blockBindingParams = backing.whileMiningVfx.blockBindingParameters.find(
          vfx => vfx.blockType == block.blockType
        );
        foreach (var vfx in blockBindingParams) {
          var tweenParameters = vfx.overrideScaleTween.value.getOrElse(backing.whileMiningVfx.scaleTweenParameters);
          var spriteTransform = block.spritesParent;

          // Uses the block's override tween if present, else the default, looping back and forth
          // forever on the sprite parent's scale.
          var scaleManager = Tweener.tweenScale(
            spriteTransform, tweenParameters.startValue, tweenParameters.endValue,
            Eases.linear, tweenParameters.duration
          ).managed(TweenManager.Loop.foreverYoYo);

          // Adds a destroy forwarder if the sprite parent lacks one, so the looping scale tween
          // stops if the block's sprites are destroyed first. The no-op tracker means only
          // BlockBeingMined.Dispose removes this subscription.
          var tweenDestructionTrackingSubscription = spriteTransform.gameObject.EnsureComponent<OnDestroyForwarder>()
                                                          .onEvent.subscribe(NoOpDisposableTracker.instance, _ => scaleManager.stop());

          scaleManager.play();

          var visualMineEffect = getVisualEffect(activeTool);

          var rotationTweenArgs = visualMineEffect.toolRotateTweenParameters;

          var rotationTweenBuilder = TweenTimeline.Builder.create();

          // Fires at the moment the tool reaches its end rotation, playing the block's particles
          // and impact events.
          var impactCallback = new TweenCallback(_ => {
            vfx.particles.ToList().ForEach(ps => ps.Play());

            vfx.onImpact.invoke();
          });

          addToolRotationTweens(rotationTweenBuilder, rotationTweenArgs);
          // With a duration of 0.3 s, the tool swings out over 0 to 0.3 s, the impact fires at 0.3
          // s and the swing back ends at 0.6 s. The whole cycle then repeats.
          rotationTweenBuilder.insert(rotationTweenArgs.duration, impactCallback);

          var rotationTweenManager = rotationTweenBuilder
                                   .build()
                                   .managed(TweenManager.Loop.forever(TweenManager.Loop.Mode.Normal))
                                   .play();

          // Recorded so stopMiningVFX can stop both loops and restore the block's scale.
          maybeBlockBeingMined = new BlockBeingMined(
            scaleManager, rotationTweenManager, block, tweenDestructionTrackingSubscription
          ).some();
        }
      }

      struct BlockBeingMined : IDisposable, IEquatable<BlockBeingMined> {
        public readonly TweenManager scaleManager;
        public readonly TweenManager rotateManager;
        public readonly Block block;
        public readonly ISubscription tweenDestructionTrackingSubscription;

        public void Dispose() {
          scaleManager.stop();
          rotateManager.stop();
          tweenDestructionTrackingSubscription.unsubscribe();
          // Unity's bool check skips a destroyed block; the scale is reset because the yoyo tween
          // stops at an arbitrary mid value.
          if (block) block.spritesParent.localScale = Vector3.one;
        }

        public BlockBeingMined(
          TweenManager scaleManager, TweenManager rotateManager, Block block,
          ISubscription tweenDestructionTrackingSubscription
        ) {
          this.scaleManager = scaleManager;
          this.rotateManager = rotateManager;
          this.block = block;
          this.tweenDestructionTrackingSubscription = tweenDestructionTrackingSubscription;
        }

        public override string ToString() =>
          $"{nameof(BlockBeingMined)}(" +
          $"{nameof(scaleManager)}: {scaleManager}, " +
          $"{nameof(rotateManager)}: {rotateManager}, " +
          $"{nameof(block)}: {block}, " +
          $"{nameof(tweenDestructionTrackingSubscription)}: {tweenDestructionTrackingSubscription}" +
          ")";

        #region Equality

        public override int GetHashCode() {
          unchecked {
            var hashCode = 0;
            // Combines the four field hashes with the multiplier 397 inside unchecked, so overflow
            // wraps instead of throwing.
            hashCode = (hashCode * 397) ^ (ReferenceEquals(scaleManager, null) ? 0 : scaleManager.GetHashCode());
            hashCode = (hashCode * 397) ^ (ReferenceEquals(rotateManager, null) ? 0 : rotateManager.GetHashCode());
            // Uses Unity's overloaded == so a destroyed block hashes as 0.
            hashCode = (hashCode * 397) ^ (block == null ? 0 : block.GetHashCode());
            hashCode = (hashCode * 397) ^ (ReferenceEquals(tweenDestructionTrackingSubscription, null) ? 0 : tweenDestructionTrackingSubscription.GetHashCode());
            return hashCode;
          }
        }

        #region Equals

        /// <summary>
        /// Compares each field with its own Equals, field by field.
        /// </summary>
        public bool Equals(BlockBeingMined other) {
          return scaleManager.Equals(other.scaleManager) && rotateManager.Equals(other.rotateManager)
            && block.Equals(other.block) && tweenDestructionTrackingSubscription.Equals(other.tweenDestructionTrackingSubscription);
        }

        public override bool Equals(object obj) {
          if (ReferenceEquals(null, obj)) return false;
          // Only boxed BlockBeingMined values can be equal; any other type returns false.
          return obj is BlockBeingMined && Equals((BlockBeingMined)obj);
        }

        #endregion

        public static bool operator ==(BlockBeingMined left, BlockBeingMined right) => left.Equals(right);
        public static bool operator !=(BlockBeingMined left, BlockBeingMined right) => !left.Equals(right);

        #endregion
      }

      /// <summary>
      /// Disposes the recorded block animation if there is one and clears it; with nothing recorded
      /// it does nothing.
      /// </summary>
      void stopMiningVFX() {
        foreach (var impactInstance in maybeBlockBeingMined) impactInstance.Dispose();

        maybeBlockBeingMined = Option<BlockBeingMined>.None;
      }

      /// <summary>
      /// Maps a tool to its configured effect; for any other tool value it logs an error and
      /// returns null.
      /// </summary>
      VisualMineEffect getVisualEffect(MiningTools.MiningTool miningTool) {
        switch (miningTool) {
          case MiningTools.MiningTool.Pickaxe:
            return backing.pickaxe;
          case MiningTools.MiningTool.Axe:
            return backing.axe;
          case MiningTools.MiningTool.Shovel:
            return backing.shovel;
          case MiningTools.MiningTool.WaterBucket:
            return backing.waterBucket;
          case MiningTools.MiningTool.LavaBucket:
            return backing.lavaBucket;
          default:
            Log.d.error($"Not set visualEffect for mining tool: {miningTool}");
            return null;
        }
      }

      /// <summary>
      /// Moves the whole indicator to the given world position.
      /// </summary>
      public void setPosition(Vector2 position) => backing.transform.position = position;

      /// <summary>
      /// For every target, adds a start-to-end rotation at time 0 and an end-to-start rotation at
      /// time duration. All targets swing in parallel over two durations.
      /// </summary>
      internal static void addToolRotationTweens(
        TweenTimeline.Builder builder, VisualMineEffect.TweenParameters tweenArgs
      ) {
        foreach (var target in tweenArgs.targets) {
          builder
            .insert(
              0,
              Tweener.tweenLocalRotation(
                target, tweenArgs.startValue, tweenArgs.endValue,
                Eases.sineInOut, tweenArgs.duration
              )
            )
            .insert(
              tweenArgs.duration,
              Tweener.tweenLocalRotation(
                target, tweenArgs.endValue, tweenArgs.startValue,
                Eases.sineInOut, tweenArgs.duration
              )
            );
        }
      }
    }

    /// <summary>
    /// Backed by a byte; the meaning of each state is given in helpInformation.
    /// </summary>
    public enum CompletionState : byte { Completed, Cancelled, Invalid, Interrupted }
  }
}
