/*
 * Keeps this transform on the line between two wheel transforms every frame, placed by
 * positionRatio and rotated to that line's angle, and optionally copies the left wheel's rotation
 * onto another transform.
 */
using com.tinylabproductions.TLPLib.Components.Interfaces;
using UnityEngine;
using AdvancedInspector;

namespace Assets.Code.CarVisuals {
  [AdvancedInspector.AdvancedInspector(true)]
  public class CarSpritesMiddleWheel : MonoBehaviour, IMB_Update {
    [SerializeField] Transform leftWheel, rightWheel;
    [SerializeField] float positionRatio = .5f;
    [SerializeField, Group("Optional")] 
    Transform wheelToRotate;
    
    public void Update() => run();

    [Inspect(Priority = 1)]
    void run() {
      var wheelL = leftWheel.localPosition;
      var wheelR = rightWheel.localPosition;
      var wheelDiff = wheelR - wheelL;
      transform.localPosition = wheelL + wheelDiff * positionRatio;
      // Example: wheels at (0,0) and (2,2) with ratio .5 give position (1,1) and a rotation of
      // atan2(2,2) = 45 degrees.
      transform.localRotation = Quaternion.Euler(
        0, 0, Mathf.Atan2(wheelDiff.y, wheelDiff.x) * Mathf.Rad2Deg
      );

      if (wheelToRotate) wheelToRotate.localRotation = leftWheel.localRotation;
    }
  }
}
