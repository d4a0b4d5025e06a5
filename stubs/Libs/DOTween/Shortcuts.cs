// Replacement for DOTween's shortcut extensions (DOScale, DOLocalMoveY, DOFade) and the DOTweenAnimation component,
// written from their callers.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  public static class ShortcutExtensions {
    public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
      Tweener.to(t, () => t.localScale, v => t.localScale = v, endValue, duration, Vector3.LerpUnclamped);

    public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
      Tweener.to(
        t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; },
        endValue, duration, Mathf.LerpUnclamped
      );

    public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
      Tweener.to(
        g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration, Mathf.LerpUnclamped
      );
  }

  public class DOTweenAnimation : MonoBehaviour {
    public enum AnimationType { Move, LocalMove, LocalRotate, Scale }

    public AnimationType animationType;
    public float duration = 1, delay;
    public Ease easeType = Ease.OutQuad;
    public int loops = 1;
    public bool isRelative, autoPlay = true;
    public Vector3 endValueV3;

    Tween _tween;
    public Tween tween => _tween ??= create();

    void Start() { if (autoPlay) tween.Play(); }

    public void DOPlay() => tween.Play();
    public void DOPause() => _tween?.pause();
    public void DORestart(bool fromHere = false) => tween.restart(fromHere);

    Tween create() {
      var t = transform;
      Tweener tw;
      switch (animationType) {
        case AnimationType.Move:
          tw = Tweener.to(t, () => t.position, v => t.position = v, endValueV3, duration, Vector3.LerpUnclamped,
            isRelative, (a, b) => a + b);
          break;
        case AnimationType.LocalMove:
          tw = Tweener.to(t, () => t.localPosition, v => t.localPosition = v, endValueV3, duration, Vector3.LerpUnclamped,
            isRelative, (a, b) => a + b);
          break;
        case AnimationType.LocalRotate:
          // Euler angles are interpolated one component at a time. DOTween's default fast rotate
          // mode takes the shortest route instead. For example, going from a start of 350 to an
          // end of 10, this stub sweeps 340 degrees back through 180, where DOTween turns only 20.
          tw = Tweener.to(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValueV3, duration,
            Vector3.LerpUnclamped, isRelative, (a, b) => a + b);
          break;
        default: // Scale
          tw = Tweener.to(t, () => t.localScale, v => t.localScale = v, endValueV3, duration, Vector3.LerpUnclamped,
            isRelative, (a, b) => a + b);
          break;
      }
      tw.pause();
      tw.delay = delay;
      tw.loops = loops;
      tw.ease = easeType;
      return tw;
    }
  }
}
