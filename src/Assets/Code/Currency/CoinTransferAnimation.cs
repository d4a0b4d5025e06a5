/*
 * Flies pooled coin objects from a parent to a possibly moving target, with one coroutine per
 * coin. Starts are staggered across the first half of the duration, and each flight lasts half of
 * it. Every frame a coin is moved toward the target's current position; at the end it snaps there,
 * plays the optional sound and goes back to the pool.
 */
using System;
using System.Collections;
using Assets.Code.Utils;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Pools;
using UnityEngine;

namespace Assets.Code.Currency {
  public static class CoinTransferAnimation {
    public static void spawnNewCoins(
      int count, Duration duration, Option<Audio> arrivalSound, Transform parent,
      GameObjectPool<GameObject> coinPool, Func<Vector3> targetPosition
    ) {
      if (count <= 0) return;
      var flight = duration.seconds / 2;
      // Example: 2 s and 4 coins give 1 s flights starting 0.25 s apart, the last arriving at 1.75
      // s.
      var spacing = flight / count;
      for (var i = 0; i < count; i++)
        ASync.StartCoroutine(fly(i * spacing, flight, arrivalSound, parent, coinPool, targetPosition));
    }

    static IEnumerator fly(
      float delay, float flight, Option<Audio> arrivalSound, Transform parent,
      GameObjectPool<GameObject> coinPool, Func<Vector3> targetPosition
    ) {
      if (delay > 0) yield return new WaitForSeconds(delay);
      var coin = coinPool.borrow();
      coin.transform.SetParent(parent, false);
      var start = parent.position;
      for (var t = 0f; t < flight; t += Time.deltaTime) {
        coin.transform.position = Vector3.Lerp(start, targetPosition(), t / flight);
        yield return null;
      }
      coin.transform.position = targetPosition();
      foreach (var sound in arrivalSound) sound.play();
      coinPool.release(coin);
    }
  }
}
