// The game's currency module (a build module asset, like SoundModule).
using UnityEngine;

public class CurrencyModule : ScriptableObject { }
