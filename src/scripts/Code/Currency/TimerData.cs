/*
 * Steps a shared int toward a target by one unit every rate seconds, firing ping before each step.
 */
using UnityEngine;
using System;
using com.tinylabproductions.TLPLib.Data;

namespace Assets.Code.Currency {
  public class TimerData {
    public event Action ping;
    public event Action done;

    readonly int target;
    readonly float rate;
    readonly Ref<int> currentValue;
    float delta;

    public TimerData(Ref<int> currentValue, int target, float timerDuration = 2.0f) {
      this.currentValue = currentValue;
      this.target = target;
      delta = 0.0f;
      // Seconds per unit step, for example 5 to 15 over 2s gives 0.2s. If the value already equals
      // the target, float division by 0 yields infinity, but update returns at once anyway.
      rate = timerDuration / Mathf.Abs(currentValue.value - target);
    }

    public bool update() {

      if (currentValue.value == target) {
        // done fires on every call made after the target is reached, not just once.
        done?.Invoke();
        return true;
      }

      delta += Time.deltaTime;

      // A long frame can take several steps, and leftover time carries over in delta.
      while (delta > rate && currentValue.value != target ) {
        ping?.Invoke();
        currentValue.value += Math.Sign(target - currentValue.value);
        delta -= rate;
      }
      
      return false;
    }
  }
}
