// Stand-in for the Ferr2D terrain renderer: a path terrain holds the terrain material forced on it; no mesh is built.
using UnityEngine;

public class Ferr2DT_TerrainMaterial : ScriptableObject { }

public class Ferr2DT_PathTerrain : MonoBehaviour {
  public Ferr2DT_TerrainMaterial TerrainMaterial { get; private set; }

  public void ForceMaterial(Ferr2DT_TerrainMaterial aMaterial, bool aForceUpdate, bool aRecreateCollider = false) =>
    TerrainMaterial = aMaterial;
}
