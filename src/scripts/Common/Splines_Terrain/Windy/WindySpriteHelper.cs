/*
 * Builds and caches meshes for sprites that a wind shader animates, keyed by sprite, sway type and
 * shift. Each mesh copies the sprite's geometry and stores per-vertex data in vertex colors. For
 * linear sway, red and green hold the vertex's position inside the sprite bounds scaled to 0–255.
 * For circular sway, red holds distance from the origin and green mixes horizontal position with
 * it. In both modes blue holds the shift.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using UnityEngine;

namespace Assets {
  public static class WindySpriteHelper {
    /// <summary>
    /// Entries are never removed, so each cached mesh lives as long as the program runs.
    /// </summary>
    static readonly Dictionary<WindySpriteData, Mesh> cache = new Dictionary<WindySpriteData, Mesh>();

    public struct WindySpriteData {
      public readonly Sprite sprite;
      public readonly WindySprite.Type type;
      public readonly byte shift;
        
      public WindySpriteData(Sprite sprite, WindySprite.Type type, byte shift) {
        this.sprite = sprite;
        this.type = type;
        this.shift = shift;
      }

      public bool Equals(WindySpriteData other) => 
        Equals(sprite, other.sprite) && type == other.type && shift == other.shift;

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is WindySpriteData data && Equals(data);
      }

      public override int GetHashCode() {
        unchecked {
          // Unity's bool conversion treats a missing or destroyed sprite as absent, which gives it
          // a hash of 0.
          var hashCode = sprite ? sprite.GetHashCode() : 0;
          hashCode = (hashCode * 397) ^ (int) type;
          hashCode = (hashCode * 397) ^ shift.GetHashCode();
          return hashCode;
        }
      }
    }

    static void generateMesh(WindySpriteData spriteData, Mesh mesh) {
      var spr = spriteData.sprite;

      // Copy the spritesheet as Mesh 
      mesh.vertices = spr.vertices.Select(v => (Vector3)v).ToArray();
      mesh.triangles = spr.triangles.Select(t => (int)t).ToArray();
      mesh.uv = spr.uv;

      // Calculate vertex colors
      Vector3[] vert = mesh.vertices;
      var mcol = new Color32[vert.Length];

      Bounds b = spr.bounds;
      float boundsMinY = b.min.y;
      float boundsMinX = b.min.x;

      // This is one 255th of the bounds size, so dividing an offset from the minimum maps the
      // sprite's span onto 0–255. For example, a height of 2 gives 0.00784, and a vertex 1 above
      // the bottom gets red 127.
      float rangeMinY = b.size.y / 255.0f;
      float rangeMinX = b.size.x / 255.0f;

      if (spriteData.type == WindySprite.Type.CIRCULAR) {
        float magnitudeMax = 0f;
        for (int i = 0; i < vert.Length; ++i) {
          magnitudeMax = Mathf.Max(magnitudeMax, vert[i].magnitude);
        }
        magnitudeMax /= 255.0f;

        for (int i = 0; i < vert.Length; ++i) {
          mcol[i].r = (byte)(vert[i].magnitude / magnitudeMax);
          // Green is the horizontal 0–255 position scaled by red/256, so vertices near the origin
          // get smaller values. For example, x position 255 with red 128 gives 127.
          mcol[i].g = (byte)((vert[i].x - boundsMinX) / rangeMinX * mcol[i].r / 256f);
          mcol[i].b = spriteData.shift;
        }
      }
      else if (spriteData.type == WindySprite.Type.LINEAR) {
        for (int i = 0; i < vert.Length; ++i) {
          mcol[i].r = (byte)((vert[i].y - boundsMinY) / rangeMinY);
          mcol[i].g = (byte)((vert[i].x - boundsMinX) / rangeMinX);
          mcol[i].b = spriteData.shift;
        }
      }

      mesh.colors32 = mcol;

      mesh.hideFlags = HideFlags.HideAndDontSave;
    }

    static Material defaultMaterial;

    public static Material getDefaultMaterial() {
      if (defaultMaterial == null) {
        defaultMaterial = new Material(Shader.Find("Sprites/Windy"));
        defaultMaterial.hideFlags = HideFlags.HideAndDontSave;
      }

      return defaultMaterial;
    }

    public static Mesh getModifiedMesh(WindySpriteData spriteData, bool force) {
      if (!cache.TryGetValue(spriteData, out var mesh)) {
        mesh = new Mesh();
        generateMesh(spriteData, mesh);
        cache.Add(spriteData, mesh);
      }

      // In the editor outside play mode, the mesh is rebuilt on every call so that sprite edits
      // show up. Passing force does the same at runtime.
      if (force || (Application.isEditor && !Application.isPlaying)) {
        mesh.Clear();
        generateMesh(spriteData, mesh);
      }

      return mesh;
    }

    public static void regenerateAll() {
      foreach (var keyValue in cache) {
        keyValue.Value.Clear();
        generateMesh(keyValue.Key, keyValue.Value);
      }
    }
  }
}
