/*
 * Describes one card of a memory matching game and groups two cards into a pair. Each card exposes
 * a toggle that animates between two states and a transform where a car is spawned. It also relays
 * match and mismatch calls to event lists set in the inspector. The pair only stores its two cards
 * and returns them.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.MiniGames {
  public sealed class MemoryCard : MonoBehaviour {
    [NotNull] [SerializeField] TwoStateToggleable _toggleable;
    /// <summary>
    /// Data serialized under the name _carTransform still loads into this field.
    /// </summary>
    [NotNull] [SerializeField] [FormerlySerializedAs("_carTransform")] Transform _spawnCarInto;
    
    public TwoStateToggleable toggleable => _toggleable;
    public Transform spawnCarInto => _spawnCarInto;


    [NotNull] [SerializeField] [CreateDerived, Help(HelpType.Info, "Emitted when this card is matched with other card of same type.")]
    CodeEvent[] _onMatch = CodeEvent.empty;
    
    [NotNull] [SerializeField] [CreateDerived, Help(HelpType.Info, "Emitted when this card is mismatched with a card of other type.")]
    CodeEvent[] _onMismatch = CodeEvent.empty;

    public void onMatch() => _onMatch.invoke();
    public void onMismatch() => _onMismatch.invoke();
  }


  [System.Serializable]
  public sealed class MemoryCardPair {
    [NotNull] [SerializeField] MemoryCard _firstPart;
    [NotNull] [SerializeField] MemoryCard _secondPart;

    public MemoryCard firstPart => _firstPart;
    public MemoryCard secondPart => _secondPart;

    public MemoryCardPair() {}
    public MemoryCardPair(MemoryCard firstPart, MemoryCard secondPart) {
      _firstPart = firstPart;
      _secondPart = secondPart;
    }
  }
}
