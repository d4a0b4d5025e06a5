/*
 * Tracks a fuel count saved in player prefs and regenerates one unit per configured wait while it
 * is below the maximum. The constructor starts a coroutine that checks every second and credits as
 * many units as the time since the last-refill timestamp covers. Once anything has been purchased,
 * the exposed fuel reads as full and useFuel stops spending.
 */
using System.Collections;
using Assets.Code.Configuration;
using UnityEngine;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Reactive;
using com.tinylabproductions.TLPLib.dispose;
using TimeSpan = System.TimeSpan;
using DateTime = System.DateTime;

namespace Assets.Code.Models {
  public class AdvancedGameModel {
    private static readonly WaitForSeconds oneSecond = new WaitForSeconds(1f);
    public readonly IRxVal<int> currentFuel;
    public readonly int maxFuel;
    public readonly bool freeRefills;

    public bool rewardFuelOnWin {
      get { return false; }
    }

    private readonly IRxRef<DateTime> lastReFill;
    private readonly PrefVal<int> _currentFuel;
    private readonly IRxVal<bool> somethingEverPurchased;
    readonly IDisposableTracker tracker = new DisposableTracker();

    readonly Duration fuelWait;

    public AdvancedGameModel(
      AdvancedSettings gameConfig,
      IRxVal<bool> somethingEverPurchased
    ) {
      this.somethingEverPurchased = somethingEverPurchased;

      maxFuel = gameConfig.maxFuel;
      fuelWait = gameConfig.fuelWait;

      freeRefills = gameConfig.freeRefills;

      _currentFuel = PrefVal.player.integer(
        PREFIX + "fuel", maxFuel
      );

      currentFuel = somethingEverPurchased.zip(
        _currentFuel,
        (a, b) => a ? maxFuel : b
      );

      if (_currentFuel.value > maxFuel) _currentFuel.value = maxFuel;

      lastReFill = PrefVal.player.dateTime(
        PREFIX + "lastRefill", new DateTime(2000, 1, 1)
      );

      ASync.StartCoroutine(tick());
      // A drop from full to one below restarts the refill clock now; otherwise an old timestamp
      // would let tick credit fuel at once.
      _currentFuel.changes().subscribe(tracker, t => {
        if (t._1 == maxFuel && t._2 == maxFuel - 1) lastReFill.value = DateTime.Now;
      });
    }

    const string PREFIX = "advanced|";

    IEnumerator tick() {
      while (true) {
        yield return oneSecond;

        while (_currentFuel.value < maxFuel) {
          // With fuelWait 300 and 310 seconds elapsed, tillRefill is -10, so one unit is credited.
          // The timestamp then moves 300 seconds forward, 10 seconds are left, tillRefill becomes
          // 290 and the loop breaks.
          var tillRefill = fuelWait.seconds - Mathf.CeilToInt((float) (DateTime.Now - lastReFill.value).TotalSeconds);
          if (tillRefill <= 0) {
            // Advancing by one wait instead of setting the timestamp to now keeps leftover time,
            // so a long absence credits several units.
            lastReFill.value += new TimeSpan(0, 0, (int) fuelWait.seconds);
            _currentFuel.value++;
            _currentFuel.save();
          }
          else break;
        }
      }
    }

    public void useFuel() {
      if (!somethingEverPurchased.value) {
        _currentFuel.value--;
        _currentFuel.save();
      }
    }

    public void gotFuel() {
      if (_currentFuel.value < maxFuel) {
        _currentFuel.value++;
        _currentFuel.save();
      }
    }

    public void fullRefill() {
      _currentFuel.value = maxFuel;
      _currentFuel.save();
    }

    public TimeSpan timeTillRefill() {
      // This goes negative while fuel is full, because the timestamp only advances when a unit is
      // credited.
      return new TimeSpan(0, 0, (int) fuelWait.seconds) - (DateTime.Now - lastReFill.value);
    }
  }
}
