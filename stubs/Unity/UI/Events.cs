// Stand-in for Unity's UnityEngine.Events: a UnityEvent runs its listeners in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events {
  public delegate void UnityAction();

  public class UnityEvent {
    readonly List<UnityAction> listeners = new List<UnityAction>();

    public void AddListener(UnityAction call) => listeners.Add(call);

    public void Invoke() {
      foreach (var call in listeners.ToArray()) call();
    }
  }
}
