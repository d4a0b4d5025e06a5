/*
 * A scene component that clones its block prefab at its own position, with no rotation, as a child
 * of itself. While enabled, it registers itself in a shared tracker of active instances. Its spawn
 * interval is exposed for other code but not used here.
 */
using System;
using com.tinylabproductions.TLPLib.Components.Interfaces;

namespace Code.Blocks {
public class BlockStream : UnityEngine.MonoBehaviour, IMB_OnDisable, IMB_OnEnable
{
    
    public static readonly com.tinylabproductions.TLPLib.Data.ActiveInstanceTracker<BlockStream> instances = new com.tinylabproductions.TLPLib.Data.ActiveInstanceTracker<BlockStream>();

    [UnityEngine.SerializeField] private Block spawn;

    [UnityEngine.SerializeField, UnityEngine.Serialization.FormerlySerializedAs("spawnTime")] private float _spawnTime;
    public void spawnBlock() => UnityEngine.Object.Instantiate(spawn, transform.position, UnityEngine.Quaternion.identity, parent: transform);
    public void OnEnable() => instances.onEnable(this);
    public void OnDisable() => instances.onDisable(this);

    public float spawnTime => _spawnTime;
}
}
