/*
 * Scrolls a transform vertically by dragging. While the Init is enabled and the primary mouse
 * button is held, each mouse position change moves the target by the world-space vertical distance
 * since the previous position. The tracker owns the subscription, and Dispose ends it.
 */
using System;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.UI {
  public class CustomScrollRect : MonoBehaviour {
    [SerializeField, NotNull] Transform _content;
    public Transform content => _content;
  }

  public class ControllerScrollingGameObject : MonoBehaviour {
    [SerializeField, NotNull] Transform _content;

    public class Init : IDisposable {
      readonly DisposableTracker tracker = new DisposableTracker();
      bool enabled;

      public Init(
        ControllerScrollingGameObject backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse,
        Option<CustomScrollRect> scrollRect
      ) {
        // When a scroll rect is supplied, its content is moved instead of this object's own
        // content.
        var target = scrollRect.fold(backing._content, s => s.content);
        var last = mouse.value;
        mouse.subscribe(tracker, position => {
          if (enabled && Input.GetMouseButton(0)) {
            var delta = canvasCamera.ScreenToWorldPoint(position.value) - canvasCamera.ScreenToWorldPoint(last.value);
            target.position += new Vector3(0, delta.y, 0);
          }
          // The last position updates even while disabled or not pressed, so re-enabling does not
          // replay movement made in between.
          last = position;
        });
      }

      public void setEnabled(bool enabled) => this.enabled = enabled;
      public void Dispose() => tracker.Dispose();
    }
  }
}
