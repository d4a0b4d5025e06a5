/*
 * On Start, gives the object a mesh that WindySpriteHelper builds from the sprite, wind type and
 * shift, plus the helper's default shared material; RequireComponent ensures the mesh filter and
 * renderer exist.
 */
using UnityEngine;

namespace Assets.Code {
  [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
  public class WindySprite : MonoBehaviour {
    public enum Type : byte { CIRCULAR, LINEAR }

    [SerializeField] Sprite _sprite;
    [SerializeField] Type _type = Type.LINEAR;
    [SerializeField] byte _shift;

    void Start() {
      GetComponent<MeshFilter>().mesh = WindySpriteHelper.getModifiedMesh(
        new WindySpriteHelper.WindySpriteData(_sprite, _type, _shift), false
      );
      GetComponent<MeshRenderer>().sharedMaterial = WindySpriteHelper.getDefaultMaterial();
    }
  }
}
