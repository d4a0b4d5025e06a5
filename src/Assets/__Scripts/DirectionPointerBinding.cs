/*
 * Sets one alpha on the material color of every pointer renderer, and declares a non-generic
 * serializable TagPrefab type for this component.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.validations;
using com.tinylabproductions.TLPLib.Extensions;

#pragma warning disable 649
public class DirectionPointerBinding : MonoBehaviour {
  [Serializable]
  public class DirectionPointerBindingPrefab : TagPrefab<DirectionPointerBinding> {}

  [NotNull, SerializeField, NonEmpty]
  Renderer[] pointerRenderers;

  public void setAlpha(float a) {
    foreach (var r in pointerRenderers)
      r.material.color = r.material.color.withAlpha(a);
  }
}
