/*
 * Runs a one-shot effect: when Unity starts the component it fires its start events, then destroys
 * its own game object after a set number of seconds.
 */
using AdvancedInspector;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Logger;
using com.tinylabproductions.TLPLib.Utilities;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
    public class BlockEffect : MonoBehaviour, IMB_Start {
        public float duration { get { return _duration; } }

        [NotNull, CreateDerived, SerializeField] CodeEvent[] onStart = CodeEvent.empty;

        /// <summary>
        /// FormerlySerializedAs lets data serialized under the name duration load into this field.
        /// </summary>
        [FormerlySerializedAs("duration"), SerializeField] float _duration = 1;

        public void Start() {
            onStart.invoke();
            Destroy(gameObject, _duration);
        }
    }
}
