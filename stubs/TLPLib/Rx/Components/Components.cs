// Replacement for TLPLib's small components (forwarders, UI click/scale helpers, swipe, sorting layers), written from their callers.
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Components.Forwarders;
using com.tinylabproductions.TLPLib.dispose;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.tinylabproductions.TLPLib.Components {
  public class UIClickForwarder : MonoBehaviour, IPointerClickHandler {
    readonly Subject<Unit> _onClick = new Subject<Unit>();
    public IObservable<Unit> onClick => _onClick;
    public void OnPointerClick(PointerEventData eventData) {
      if (isActiveAndEnabled) _onClick.push(F.unit);
    }
  }

  public class UIDownUpForwarder : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    readonly Subject<Unit> _onDown = new Subject<Unit>(), _onUp = new Subject<Unit>();
    public IObservable<Unit> onDown => _onDown;
    public IObservable<Unit> onUp => _onUp;
    public void OnPointerDown(PointerEventData eventData) => _onDown.push(F.unit);
    public void OnPointerUp(PointerEventData eventData) => _onUp.push(F.unit);
  }

  public class InvisibleUIClickEventsReceiver : MonoBehaviour { }
}

namespace com.tinylabproductions.TLPLib.Components.ui {
  public interface ICarouselItem { GameObject gameObject { get; } }

  public class UIDownScale : MonoBehaviour { }
}

namespace com.tinylabproductions.TLPLib.Components.Forwarders {
  public class OnDestroyForwarder : MonoBehaviour {
    readonly Subject<Unit> _onEvent = new Subject<Unit>();
    public IObservable<Unit> onEvent => _onEvent;
    void OnDestroy() => _onEvent.push(F.unit);
  }

  public class OnDisableForwarder : MonoBehaviour {
    readonly Subject<Unit> _onEvent = new Subject<Unit>();
    public IObservable<Unit> onEvent => _onEvent;
    void OnDisable() => _onEvent.push(F.unit);
  }
}

namespace com.tinylabproductions.TLPLib.Components.Swiping {
  public enum SwipeDirection : byte { Left, Right }

  public class SwipeMonoBehaviour : MonoBehaviour, IBeginDragHandler, IEndDragHandler {
    [SerializeField] float minSwipeDistance = 50;
    readonly Subject<SwipeDirection> _swipe = new Subject<SwipeDirection>();
    Vector2 start;

    public IObservable<SwipeDirection> swipe => _swipe;

    public void OnBeginDrag(PointerEventData eventData) => start = eventData.position;

    public void OnEndDrag(PointerEventData eventData) {
      var d = eventData.position - start;
      if (Mathf.Abs(d.x) < minSwipeDistance || Mathf.Abs(d.x) < Mathf.Abs(d.y)) return;
      _swipe.push(d.x > 0 ? SwipeDirection.Right : SwipeDirection.Left);
    }
  }
}

namespace com.tinylabproductions.TLPLib.Components.sorting_layer {
  public class SortingLayerReference : ScriptableObject {
    public string sortingLayerName = "Default";
    public int orderInLayer;
  }

  public class CanvasSortingLayer : MonoBehaviour {
    [SerializeField] Canvas canvas;

    public void apply(SortingLayerReference reference) {
      if (!canvas) canvas = GetComponent<Canvas>();
      canvas.sortingLayerName = reference.sortingLayerName;
      canvas.sortingOrder = reference.orderInLayer;
    }
  }
}

namespace com.tinylabproductions.TLPLib.Components.Interfaces {
  public interface IMB_Awake { void Awake(); }
  public interface IMB_Start { void Start(); }
  public interface IMB_Update { void Update(); }
  public interface IMB_FixedUpdate { void FixedUpdate(); }
  public interface IMB_OnEnable { void OnEnable(); }
  public interface IMB_OnDisable { void OnDisable(); }
  public interface IMB_OnDestroy { void OnDestroy(); }
  public interface IMB_OnValidate { void OnValidate(); }
  public interface IMB_OnDrawGizmos { void OnDrawGizmos(); }
  public interface IMB_OnTriggerEnter2D { void OnTriggerEnter2D(Collider2D collision); }
  public interface IMB_OnTriggerExit2D { void OnTriggerExit2D(Collider2D collision); }
}

namespace com.tinylabproductions.TLPLib.Extensions {
  public static class UIExts {
    public static IObservable<Unit> uiClick(this GameObject go) {
      var f = go.GetComponent<UIClickForwarder>();
      if (!f) f = go.AddComponent<UIClickForwarder>();
      return f.onClick;
    }
  }
}

namespace com.tinylabproductions.TLPLib.Components.animations {
  public class SinusoidScale : MonoBehaviour {
    [SerializeField] float amplitude = 0.1f, speed = 5;
    Vector3 baseScale;

    void OnEnable() => baseScale = transform.localScale;
    void OnDisable() => transform.localScale = baseScale;
    void Update() => transform.localScale = baseScale * (1 + amplitude * Mathf.Sin(Time.time * speed));
  }
}

namespace com.tinylabproductions.TLPLib.Components.dispose {
  public static class GameObjectDisposeExts {
    public static IDisposableTracker asDisposableTracker(this GameObject go) {
      var tracker = new DisposableTracker();
      var onDestroy = go.GetComponent<OnDestroyForwarder>();
      if (!onDestroy) onDestroy = go.AddComponent<OnDestroyForwarder>();
      onDestroy.onEvent.subscribe(NoOpDisposableTracker.instance, _ => tracker.Dispose());
      return tracker;
    }
  }
}
