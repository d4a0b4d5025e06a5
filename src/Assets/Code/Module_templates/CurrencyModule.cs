/*
 * Declares an empty ScriptableObject asset type with no fields or behaviour.
 */
using UnityEngine;

public class CurrencyModule : ScriptableObject { }
