/*
 * Car part type whose removable flag is set per asset in the Inspector.
 */
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class RemovableCarPartType : CarPartTypeWithOrder {
    [SerializeField] protected bool _removable;
    public override bool removable => _removable;
  }
}
