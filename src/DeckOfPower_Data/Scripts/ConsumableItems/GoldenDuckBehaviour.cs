/*
 * Spawns eggs at this object's position, one per interval, starting one interval after init.
 */
using com.tinylabproductions.TLPLib.Concurrent;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Blocks.ConsumableItems {
  public class GoldenDuckBehaviour : MonoBehaviour {
    [SerializeField, NotNull] private GameObject eggPrefab;
    public void init(uint eggsToSpawn, float eggSpawnRate) {
      // A rate of 2 gives 0.5 seconds between eggs.
      var seconds = 1f / eggSpawnRate;
      var spawnedEggs = 0;
      ASync.WithDelay(
        seconds,
        () => ASync.EveryXSeconds(
          seconds, this, () => {
            Instantiate(eggPrefab, transform.position, Quaternion.identity);
            // Returning false ends the repeat, so 3 stops after the third egg, and 0 still spawns
            // one.
            return ++spawnedEggs < eggsToSpawn;
          }
        ),
        this, TimeScale.Unity
      );
    }
  }
}
