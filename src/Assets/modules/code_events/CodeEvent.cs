/*
 * Base component for actions invoked from code. One variant fires a UnityEvent configured in the
 * inspector, and an extension method invokes an array of them in order.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.modules.code_events.Events {
  public abstract class CodeEvent : MonoBehaviour {
    public static readonly CodeEvent[] empty = new CodeEvent[0];

    public abstract void invoke();
  }

  public class UnityEventCodeEvent : CodeEvent {
    [SerializeField] UnityEvent _event = new UnityEvent();

    public override void invoke() => _event.Invoke();
  }

  public static class CodeEventExts {
    public static void invoke(this CodeEvent[] events) {
      foreach (var e in events) e.invoke();
    }
  }
}
