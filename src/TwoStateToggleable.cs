/*
 * Switches an object between two visual states by playing one of two configured tweens. It reports
 * pointer clicks as a stream without changing state itself. Starting a transition sets the state
 * to Animating, rewinds and replays the tween, and sets the target state when the tween completes.
 * The tween most recently started is kept as current.
 */
using System;
using com.tinylabproductions.TLPLib.Functional;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.MiniGames {
  using com.tinylabproductions.TLPLib.Reactive;
  [RequireComponent(typeof(Collider))]
  public sealed class TwoStateToggleable : MonoBehaviour, IPointerClickHandler {
    [NotNull] [SerializeField] DOTweenAnimation _transitionForward;
    [NotNull] [SerializeField] DOTweenAnimation _transitionBackwards;

    public enum State : byte { A, B, Animating }

    readonly Subject<Unit> _click = new Subject<Unit>();
    public IObservable<Unit> click => _click;

    public Tween current { get; private set; }

    public State state { get; private set; } = State.A;

    public void OnPointerClick(PointerEventData eventData) {
      _click.push(F.unit);
    }

    Tween playAnimation(Tween anim, TwoStateToggleable.State targetedState) {
      state = State.Animating;
      anim.Rewind();
      anim.Play();
      // The state stays Animating until this callback runs. Each play registers OnComplete again
      // on the same tween, which replaces the callback from the previous play.
      return anim.OnComplete(() => { state = targetedState; });
    }

    Tween play(Tween transition, TwoStateToggleable.State targetedState) {
      var tween = playAnimation(transition, targetedState);
      current = tween;
      return tween;
    }
    
    public Tween rollBack() => play(_transitionBackwards.tween, TwoStateToggleable.State.A);
    public Tween playForward() => play(_transitionForward.tween, TwoStateToggleable.State.B);
  }
}
