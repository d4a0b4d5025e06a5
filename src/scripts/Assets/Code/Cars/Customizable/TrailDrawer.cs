/*
 * Draws a trail by recording the object's position with a timestamp each LateUpdate, trimming
 * points older than the lifetime and copying the rest into the line renderer; stored points also
 * drift by a settable world speed.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class TrailDrawer : MonoBehaviour {
    [SerializeField, NotNull] LineRenderer _line;
    [SerializeField] float _lifetime = 0.5f;

    readonly List<Vector3> points = new List<Vector3>();
    readonly List<float> times = new List<float>();
    Vector3 forcedWorldSpeed;

    public void setForcedWorldSpeed(Vector3 speed) => forcedWorldSpeed = speed;

    void LateUpdate() {
      var drift = forcedWorldSpeed * Time.deltaTime;
      for (var i = 0; i < points.Count; i++) points[i] += drift;
      points.Add(transform.position);
      times.Add(Time.time);
      // The point and time lists stay index-aligned, so both lose their oldest entry together.
      while (times.Count > 0 && Time.time - times[0] > _lifetime) {
        points.RemoveAt(0);
        times.RemoveAt(0);
      }
      _line.positionCount = points.Count;
      for (var i = 0; i < points.Count; i++) _line.SetPosition(i, points[i]);
    }
  }
}
