// Stand-in for Unity's UnityEngine.Events.UnityEvent: only held as a serialized field, never invoked by the code.
namespace UnityEngine.Events {
  public class UnityEvent { }
}
