/*
 * Shared base for car part visuals. It exposes colorable sprite and spine fragments, a UI
 * positioning rectangle and a shadow toggle. It can also restack its child renderers' sorting
 * orders into a block that starts at a given order.
 */
using System.Linq;
using AdvancedInspector;
using com.tinylabproductions.TLPLib.Functional;
using JetBrains.Annotations;
using Smooth.Pools;
using UnityEngine;
using F = com.tinylabproductions.TLPLib.Functional.F;

namespace Assets.Code.Cars.Customizable {
  public class CarPartSpritesBase : MonoBehaviour {
    protected enum EditorTab { Runtime, Editor }

    /// <summary>
    /// By default the rectangle spans -1 to 1 on both x and y.
    /// </summary>
    [SerializeField] Rect _uiPositioningRect = new Rect(-1, -1, 2, 2);
    [SerializeField, NotNull, Tab(EditorTab.Runtime)] SpriteRenderer[] _primaryColorFragments = F.emptyArray<SpriteRenderer>();
    [SerializeField, NotNull, Tab(EditorTab.Runtime)] SpriteRenderer[] _secondaryColorFragments = F.emptyArray<SpriteRenderer>();
    [SerializeField] ColorableFragmentsSpine[] _spineFragments = F.emptyArray<ColorableFragmentsSpine>();
    [SerializeField] bool _enableUiShadow = true;

    /// <summary>
    /// Collects every child Renderer, inactive ones included, into a pooled list that is returned
    /// on dispose. Orders shift so the lowest lands on baseOrder while the gaps between them stay
    /// the same. An optional sorting layer is applied to all renderers. With no renderers nothing
    /// changes and 0 is returned.
    /// </summary>
    public int remapSortingOrders(Option<int> sortingLayerOpt, int baseOrder) {
      var orderAddition = 0;
      using (var list = ListPool<Renderer>.Instance.BorrowDisposable()) {
        var renderers = list.value;
        GetComponentsInChildren(true, renderers);
        if (renderers.Any()) {
          var minOrder = renderers.Min(a => a.sortingOrder);
          var maxOrder = renderers.Max(a => a.sortingOrder);
          // Example: orders 3 to 7 with baseOrder 10 become 10 to 14, and 15 is returned as the
          // next free order.
          orderAddition = baseOrder + maxOrder - minOrder + 1;
          foreach (var renderer in renderers) {
            renderer.sortingOrder = baseOrder + renderer.sortingOrder - minOrder;
            foreach (var layer in sortingLayerOpt)
              renderer.sortingLayerID = layer;
          }
        }
      }
      return orderAddition;
    }

    public Rect uiPositioningRect => _uiPositioningRect;
    public SpriteRenderer[] primaryColorFragments => _primaryColorFragments;
    public SpriteRenderer[] secondaryColorFragments => _secondaryColorFragments;
    public ColorableFragmentsSpine[] spineFragments => _spineFragments;
    public bool enableUiShadow => _enableUiShadow;
  }
}
