/*
 * A ScriptableObject holding an array of car bindings, empty by default; CarBinding carries no
 * data.
 */
using com.tinylabproductions.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.assets {
  public class CarsGroup : ScriptableObject {
    [SerializeField, NotNull] CarBinding[] _cars = F.emptyArray<CarBinding>();
    public CarBinding[] cars => _cars;
  }

  public class CarBinding : ScriptableObject {}
}
