// Stand-in for Unity's render components (Renderer, SpriteRenderer, MeshRenderer, LineRenderer, MeshFilter, Canvas, Camera, Animator): they hold their values.
using System.Collections.Generic;

namespace UnityEngine {
  public class Renderer : Component {
    Material _material;
    bool ownsMaterial;

    public bool enabled { get; set; } = true;
    public int sortingOrder, sortingLayerID;

    public Material sharedMaterial { get => _material; set { _material = value; ownsMaterial = false; } }
    public Material material {
      get {
        if (_material != null && !ownsMaterial) {
          _material = new Material(_material) { name = _material.name + " (Instance)" };
          ownsMaterial = true;
        }
        return _material;
      }
      set { _material = value; ownsMaterial = true; }
    }
  }

  public class SpriteRenderer : Renderer {
    public Sprite sprite;
    public Color color = Color.white;
  }

  public class MeshRenderer : Renderer { }

  public class LineRenderer : Renderer {
    Vector3[] positions = new Vector3[0];
    public int positionCount {
      get => positions.Length;
      set { var p = positions; System.Array.Resize(ref p, value); positions = p; }
    }
    public void SetPosition(int index, Vector3 position) => positions[index] = position;
    public Vector3 GetPosition(int index) => positions[index];
  }

  public sealed class MeshFilter : Component {
    public Mesh mesh;
  }

  public sealed class Canvas : Behaviour {
    public int sortingOrder;
    public string sortingLayerName = "Default";
  }

  public sealed class Camera : Behaviour {
    public float orthographicSize = 5;
    public int pixelWidth = 1920, pixelHeight = 1080;

    /// <summary>
    /// Always maps as an orthographic camera, with a fixed pixel size set by the fields above,
    /// whereas Unity also handles perspective cameras and uses the actual screen size.
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 p) {
      var unitsPerPixel = 2 * orthographicSize / pixelHeight;
      var local = new Vector3((p.x - pixelWidth / 2f) * unitsPerPixel, (p.y - pixelHeight / 2f) * unitsPerPixel, p.z);
      return transform.position + transform.rotation * local;
    }
  }

  public class Animator : Behaviour {
    readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
  }
}

