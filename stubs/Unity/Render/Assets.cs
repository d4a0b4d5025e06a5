// Stand-in for Unity's render assets (Shader, Material, Texture, Texture2D, Sprite, Mesh): they hold their values, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public sealed class Shader : Object {
    static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
    static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

    public static int PropertyToID(string name) {
      if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
      return id;
    }
    public static Shader Find(string name) {
      // Any name gives a shader in this stub, created on first request, whereas Unity's
      // Shader.Find returns null for a shader it cannot find.
      if (!shaders.TryGetValue(name, out var s) || !s) shaders[name] = s = new Shader { name = name };
      return s;
    }
  }

  public class Material : Object {
    static readonly int colorId = Shader.PropertyToID("_Color"), mainTexId = Shader.PropertyToID("_MainTex");
    readonly Dictionary<int, object> props = new Dictionary<int, object>();
    Vector2 texOffset, texScale = Vector2.one;

    public Shader shader;

    public Material(Shader shader) { this.shader = shader; name = ""; }
    public Material(Material source) {
      shader = source.shader; name = source.name;
      props = new Dictionary<int, object>(source.props);
      texOffset = source.texOffset; texScale = source.texScale;
    }

    T get<T>(int id, T orElse) => props.TryGetValue(id, out var v) ? (T) v : orElse;

    public Color color { get => get(colorId, Color.white); set => props[colorId] = value; }
    public Texture mainTexture { get => get<Texture>(mainTexId, null); set => props[mainTexId] = value; }
    public Vector2 mainTextureOffset { get => texOffset; set => texOffset = value; }
    public Vector2 mainTextureScale { get => texScale; set => texScale = value; }

    public void SetFloat(int id, float value) => props[id] = value;
    public float GetFloat(string name) => get(Shader.PropertyToID(name), 0f);
    public void SetColor(string name, Color value) => props[Shader.PropertyToID(name)] = value;
    public Color GetColor(string name) => get(Shader.PropertyToID(name), Color.white);
    public void SetVector(int id, Vector4 value) => props[id] = value;
    public Vector4 GetVector(string name) => get(Shader.PropertyToID(name), new Vector4());
  }

  public class Texture : Object {
    public int width, height;
  }

  public class Texture2D : Texture {
    public Texture2D(int width, int height) { this.width = width; this.height = height; name = ""; }
  }

  public sealed class Sprite : Object {
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }
    public float pixelsPerUnit { get; private set; }
    public Bounds bounds { get; private set; }
    public Vector2[] vertices { get; private set; }
    public ushort[] triangles { get; private set; }
    public Vector2[] uv { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
      var px = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
      Vector2 min = -px / pixelsPerUnit, max = (new Vector2(rect.width, rect.height) - px) / pixelsPerUnit;
      float u0 = rect.x / texture.width, v0 = rect.y / texture.height;
      float u1 = rect.xMax / texture.width, v1 = rect.yMax / texture.height;
      return new Sprite {
        name = texture.name, texture = texture, rect = rect, pivot = px, pixelsPerUnit = pixelsPerUnit,
        bounds = new Bounds((min + max) / 2, max - min),
        vertices = new[] { min, new Vector2(min.x, max.y), max, new Vector2(max.x, min.y) },
        triangles = new ushort[] { 0, 1, 2, 0, 2, 3 },
        uv = new[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) }
      };
    }
  }

  public sealed class Mesh : Object {
    Vector3[] _vertices = Array.Empty<Vector3>();
    int[] _triangles = Array.Empty<int>();
    Vector2[] _uv = Array.Empty<Vector2>();
    Color32[] _colors32 = Array.Empty<Color32>();

    public Mesh() { name = ""; }

    public Vector3[] vertices { get => (Vector3[]) _vertices.Clone(); set => _vertices = (Vector3[]) value.Clone(); }
    /// <summary>
    /// This stub accepts any indices, whereas Unity reports an error when triangles refer to
    /// vertices the mesh does not have.
    /// </summary>
    public int[] triangles { get => (int[]) _triangles.Clone(); set => _triangles = (int[]) value.Clone(); }
    public Vector2[] uv { get => (Vector2[]) _uv.Clone(); set => _uv = (Vector2[]) value.Clone(); }
    public Color32[] colors32 { get => (Color32[]) _colors32.Clone(); set => _colors32 = (Color32[]) value.Clone(); }

    public void Clear() {
      _vertices = Array.Empty<Vector3>(); _triangles = Array.Empty<int>();
      _uv = Array.Empty<Vector2>(); _colors32 = Array.Empty<Color32>();
    }
  }
}
