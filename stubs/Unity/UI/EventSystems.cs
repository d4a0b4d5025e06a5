// Stand-in for Unity's UnityEngine.EventSystems: handler interfaces and event data; the host or tests deliver the events.
namespace UnityEngine.EventSystems {
  public interface IEventSystemHandler { }
  public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
  public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
  public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
  public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
  public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
  public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

  /// <summary>
  /// Unity's PointerEventData takes an EventSystem in its constructor; this one has a parameterless
  /// constructor.
  /// </summary>
  public class PointerEventData {
    public enum InputButton { Left, Right, Middle }

    public InputButton button;
    public Vector2 position;
  }
}
