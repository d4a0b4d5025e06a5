// Stand-in for Unity's UnityEngine.Events: UnityEvent really calls its listeners, in the order added.
using System.Collections.Generic;

namespace UnityEngine.Events {
  public delegate void UnityAction();

  public class UnityEvent {
    readonly List<UnityAction> listeners = new List<UnityAction>();
    public void AddListener(UnityAction call) => listeners.Add(call);
    public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
  }
}
