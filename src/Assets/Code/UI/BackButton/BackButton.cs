/*
 * Inspector-configured holder exposing the code events for a back button's press and release next
 * to its down/up forwarder; both arrays default to CodeEvent.empty.
 */
using Assets.modules.code_events.Events;
using AdvancedInspector;
using com.tinylabproductions.TLPLib.Components;
using JetBrains.Annotations;
using UnityEngine;

public class BackButton : MonoBehaviour
{
    [NotNull, SerializeField, CreateDerived] CodeEvent[] _buttonPressed = CodeEvent.empty;
    [NotNull, SerializeField, CreateDerived] CodeEvent[] _buttonReleased = CodeEvent.empty;

    [NotNull] public UIDownUpForwarder button;

    public CodeEvent[] buttonPressed => _buttonPressed;
    public CodeEvent[] buttonReleased => _buttonReleased;
}
