/*
 * Pairs a level's data with its int price as a serializable generic value with value equality,
 * where two levels are equal when data and price match, including instances of subclasses.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelData<Data> : IEquatable<LevelData<Data>> {
  #pragma warning disable 649
  [SerializeField]
  Data _data;

  [SerializeField]
  int _price;
  #pragma warning restore 649

  protected LevelData() { }

  public LevelData(Data _data, int _price) {
    this._data = _data;
    this._price = _price;
  }

  public Data data { get { return _data; } }

  public int price { get { return _price; } }

  public override string ToString() {
    return string.Format("LevelData(_data: {0}, _price: {1})", _data, _price);
  }

  public override int GetHashCode() {
    unchecked {
      var hashCode = 0;
      // Null data hashes as 0, and since hashCode starts at 0 this step yields just the data hash.
      hashCode = (hashCode * 397) ^ (_data == null ? 0 : _data.GetHashCode());
      // With data hash 1 and price 10 this gives 397 ^ 10 = 391; unchecked lets the multiply wrap
      // instead of throwing.
      hashCode = (hashCode * 397) ^ _price;
      return hashCode;
    }
  }

  #region Equality members

  public bool Equals(LevelData<Data> other) {
    return _data.Equals(other._data) && _price == other._price;
  }

  public override bool Equals(object obj) {
    if (ReferenceEquals(null, obj)) return false;
    if (ReferenceEquals(this, obj)) return true;
    return obj is LevelData<Data> && Equals((LevelData<Data>) obj);
  }

  public static bool operator ==(LevelData<Data> left, LevelData<Data> right) {
    // Static object.Equals is true for two nulls and false for one null, and otherwise calls the
    // overridden Equals(object).
    return Equals(left, right);
  }

  public static bool operator !=(LevelData<Data> left, LevelData<Data> right) {
    return !Equals(left, right);
  }

  #endregion
}
