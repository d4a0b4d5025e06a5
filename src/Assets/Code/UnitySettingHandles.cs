/*
 * Holds tag string constants and layer indices as typed values.
 */
namespace unity_setting_handles {
  public static class Tags {
    public const string Enemy = "Enemy";
    public const string skateboard_obstacle = "skateboard_obstacle";
  }

  public readonly struct Layers {
    public static readonly Layers Terrain = new Layers(8), Body = new Layers(9);

    readonly int index;
    Layers(int index) { this.index = index; }

    /// <summary>
    /// Single-bit mask: layer 8 gives 1 &lt;&lt; 8 = 256.
    /// </summary>
    public int mask => 1 << index;
    public static explicit operator int(Layers layer) => layer.index;
  }
}
