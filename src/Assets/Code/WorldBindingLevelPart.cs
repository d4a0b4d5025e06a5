/*
 * Holds editor-configured groups of swappable sprites, scaled prefabs, terrain materials and
 * sounds, each group tagged by a type string. The public properties build type-keyed dictionaries
 * from those arrays on first access and reuse them afterwards. Lookups therefore go from a type
 * string to its whole group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.modules.module_sounds;
using UnityEngine;

namespace Assets.Code {
  public class WorldBindingLevelPart : MonoBehaviour {
    [Serializable] public class TypedArray<A> {
      [SerializeField] string _type;
      [SerializeField] A[] _array;

      public string type => _type;
      public A[] array => _array;
    }

    [Serializable] public class SpriteArray : TypedArray<Sprite> { }
    [Serializable] public class PrefabAndScaleArray : TypedArray<PrefabAndScale> { }
    [Serializable] public class Ferr2DMatArray : TypedArray<Ferr2DT_TerrainMaterial> { }
    [Serializable] public class SoundInfoArray : TypedArray<SoundInfo> { }

    [Serializable] public class PrefabAndScale {
      [SerializeField] GameObject _prefab;
      [SerializeField] Vector3 _scale = Vector3.one;

      /// <summary>
      /// Instantiates as a child in local space, then moves the instance to the parent's origin
      /// with the configured scale, which defaults to one.
      /// </summary>
      public GameObject instantiate(Transform parent) {
        var instance = Instantiate(_prefab, parent, false);
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = _scale;
        return instance;
      }
    }

    [SerializeField] SpriteArray[] _assetSwapSprites = new SpriteArray[0];
    [SerializeField] PrefabAndScaleArray[] _assetSwapPrefabsWithScale = new PrefabAndScaleArray[0];
    [SerializeField] Ferr2DMatArray[] _assetSwapFerrMat = new Ferr2DMatArray[0];
    [SerializeField] SoundInfoArray[] _assetSwapSoundInfo = new SoundInfoArray[0];

    /// <summary>
    /// Caches built lazily; edits to the serialized arrays after first access are not reflected in
    /// them.
    /// </summary>
    IDictionary<string, SpriteArray> sprites;
    IDictionary<string, PrefabAndScaleArray> prefabs;
    IDictionary<string, Ferr2DMatArray> ferrMats;
    IDictionary<string, SoundInfoArray> sounds;

    /// <summary>
    /// ToDictionary throws when two groups share a type string, so types must be unique within each
    /// array.
    /// </summary>
    static IDictionary<string, A> byType<A, B>(A[] arrays) where A : TypedArray<B> =>
      arrays.ToDictionary(a => a.type);

    public IDictionary<string, SpriteArray> assetSwapSprites =>
      sprites ?? (sprites = byType<SpriteArray, Sprite>(_assetSwapSprites));
    public IDictionary<string, PrefabAndScaleArray> assetSwapPrefabsWithScale =>
      prefabs ?? (prefabs = byType<PrefabAndScaleArray, PrefabAndScale>(_assetSwapPrefabsWithScale));
    public IDictionary<string, Ferr2DMatArray> assetSwapFerrMat =>
      ferrMats ?? (ferrMats = byType<Ferr2DMatArray, Ferr2DT_TerrainMaterial>(_assetSwapFerrMat));
    public IDictionary<string, SoundInfoArray> assetSwapSoundInfo =>
      sounds ?? (sounds = byType<SoundInfoArray, SoundInfo>(_assetSwapSoundInfo));
  }
}
