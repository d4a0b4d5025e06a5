/*
 * Holds the serialized setup of a visual mining effect: a sprite renderer, the start and stop
 * event lists, and the tween parameters for rotating the tool. The nested TweenParameters class
 * keeps the tween's targets, start and end values and a duration that defaults to 0.25 s. Both
 * event lists start out as CodeEvent.empty rather than null.
 */
using System;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public class VisualMineEffect : MonoBehaviour {
    [SerializeField, NotNull] SpriteRenderer _spriteRenderer;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] _onStart = CodeEvent.empty, _onStop = CodeEvent.empty;
    [SerializeField] TweenParameters _toolRotateTweenParameters = new TweenParameters();

    public SpriteRenderer spriteRenderer => _spriteRenderer;
    public CodeEvent[] onStart => _onStart;
    public CodeEvent[] onStop => _onStop;
    public TweenParameters toolRotateTweenParameters => _toolRotateTweenParameters;

    [Serializable]
    public class TweenParameters {
      [SerializeField, NotNull] Transform[] _targets = new Transform[0];
      [SerializeField] Vector3 _startValue, _endValue;
      [SerializeField] float _duration = 0.25f;

      public Transform[] targets => _targets;
      public Vector3 startValue => _startValue;
      public Vector3 endValue => _endValue;
      public float duration => _duration;
    }
  }
}
