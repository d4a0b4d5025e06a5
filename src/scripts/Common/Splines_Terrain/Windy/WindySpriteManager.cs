/*
 * Copies the public wind settings into the shared windy material every frame, so inspector changes
 * take effect live. The instance that woke last is exposed as instance.
 */
using UnityEngine;

namespace Assets {
  public class WindySpriteManager : MonoBehaviour {
    public static WindySpriteManager instance;

    public float speed = 3.0f;
    public float constantStrength = 0.0f;
    public float sideWave = 1.0f;
    public float amplitude = 1.0f;
    public Vector3 windDirection = new Vector3(1.0f, 0.0f, 0.0f);

    int idSpeed;
    int idConstantStrength;
    int idSideWave;
    int idAmplitude;
    int idWindDirection;

    internal void Awake() {
      instance = this;

      // Property IDs are looked up once here, so Update relies on Awake having run first.
      idSpeed = Shader.PropertyToID("_speed");
      idConstantStrength = Shader.PropertyToID("_constantStrength");
      idSideWave = Shader.PropertyToID("_sideWave");
      idAmplitude = Shader.PropertyToID("_amplitude");
      idWindDirection = Shader.PropertyToID("_windDirection");
    }

    internal void Update() {
      // The helper creates this shared material on first use.
      var mat = WindySpriteHelper.getDefaultMaterial();
      mat.SetFloat(idSpeed, speed);
      mat.SetFloat(idConstantStrength, constantStrength);
      mat.SetFloat(idSideWave, sideWave);
      mat.SetFloat(idAmplitude, amplitude);
      mat.SetVector(idWindDirection, windDirection);
    }
  }
}
