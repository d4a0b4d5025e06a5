/*
 * Animates a 4x4 sprite sheet at 30 frames per second by moving the texture offset of a material
 * copy that every Animated whose renderer started with the same material reuses, looping through
 * 16 tiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class Animated : MonoBehaviour {
  private static readonly Dictionary<Material, int> lastTicks = new Dictionary<Material, int>();
  private static readonly Dictionary<int, Material> dict = new Dictionary<int, Material>();
  private Renderer renderer;

  private void Start() {
    renderer = GetComponent<Renderer>();
    var key = renderer.sharedMaterial.GetInstanceID();
    if (!dict.ContainsKey(key)) {
      var material = new Material(renderer.sharedMaterial) {
        name = $"{renderer.sharedMaterial.name} (Copy)"
      };
      dict.Add(key, material);
    }

    renderer.sharedMaterial = dict[key];
  }

  private float uTime = 0f;
  private const int uvAnimationTileX = 4;
  private const int uvAnimationTileY = 4;
  private const float framesPerSecond = 30f;

  private void Update() {
    // The copy is shared, so only the first Animated to run in a frame moves it, and the others
    // return early that frame.
    if (lastTicks.TryGetValue(renderer.sharedMaterial, out var lastTick) && lastTick == Time.frameCount) return;
    lastTicks[renderer.sharedMaterial] = Time.frameCount;

    uTime += Time.deltaTime;
    var index = Mathf.RoundToInt(uTime * framesPerSecond);

    index %= 16;

    var size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

    var uIndex = index % uvAnimationTileX;
    var vIndex = index / uvAnimationTileX;

    // Tiles run left to right from the top row: at uTime 0.2 the index is 6, giving uIndex 2,
    // vIndex 1 and offset (0.5, 0.5).
    var offset = new Vector2(uIndex * size.x,
                             1.0f - size.y - vIndex * size.y);
    renderer.sharedMaterial.mainTextureOffset = offset;
    renderer.sharedMaterial.mainTextureScale = size;
  }
}
