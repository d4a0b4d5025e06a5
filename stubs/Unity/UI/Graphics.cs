// Stand-in for Unity's UnityEngine.UI graphics (Graphic, Image, Text): they hold their values, nothing is drawn.
namespace UnityEngine.UI {
  public abstract class Graphic : MonoBehaviour {
    public Color color { get; set; } = Color.white;
  }

  public class Image : Graphic {
    float _fillAmount = 1;
    public Sprite sprite;
    public bool preserveAspect;
    public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
  }

  public class Text : Graphic {
    public string text { get; set; } = "";
  }
}
