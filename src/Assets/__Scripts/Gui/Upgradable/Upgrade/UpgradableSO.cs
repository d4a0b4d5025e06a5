/*
 * Abstract ScriptableObject base for the upgradable assets: the inspector fills in title,
 * description, initial data and an array of priced levels, and each subclass only fixes the data
 * types and a preferences key.
 */
using System.Collections.Immutable;
using JetBrains.Annotations;
using UnityEngine;
using com.tinylabproductions.TLPLib.validations;

#pragma warning disable 649

public abstract class UpgradableSO<Data, DataWithPrice> : 
  ScriptableObject, IUpgradable<Data, DataWithPrice> 
  where DataWithPrice : LevelData<Data> {

  public abstract string preferencesKey { get; }

  [NotNull, SerializeField]
  string _title;

  [SerializeField, NotNull]
  string _description;

  [SerializeField]
  Data _initialValue;

  [NotNull, NonEmpty, SerializeField]
  DataWithPrice[] _levels;
  ImmutableList<DataWithPrice> __levels;
  public ImmutableList<DataWithPrice> levels { get {
    // The list is built from the array on first read and then cached, so later changes to _levels
    // are not seen.
    return __levels ?? (__levels = _levels.ToImmutableList());
  } }

  public string title { get { return _title; } }
  public string description { get { return _description; } }
  public Data initialValue { get { return _initialValue; } }
}
