/*
 * A carousel slot view for one block type. setBlockType stores the type, sets its sprite and tints
 * the count text. Clicks are re-emitted together with the stored type.
 */
using Assets.Code.Screens.Bindings;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Components.ui;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Code.Blocks {
  public class BlockInventorySlot : MonoBehaviour, ICarouselItem {
    [SerializeField, NotNull] private Image blockRepresentation;
    [SerializeField, NotNull] private Text blockCountText;
    [SerializeField, NotNull] private UIClickForwarder clickForwarder;
    [SerializeField, NotNull] private ToggleBinding _border;

    private IObservable<Option<BlockType>> _clickedOn;
    
    /// <summary>
    /// Created lazily and then cached, so all subscribers share one mapped stream. The type is read
    /// at click time.
    /// </summary>
    public IObservable<Option<BlockType>> clickedOn =>
      _clickedOn ?? (_clickedOn = clickForwarder.onClick.map(_ => type));

    public void setBlockAmount(uint blockAmount) => blockCountText.text = blockAmount.ToString();
    
    public void setFullInventoryText() => blockCountText.text = "max";

    public void setBlockType(BlockType type) {
      this.type = type.some();
      // The count text is tinted only when the type has a mineable value.
      foreach (var mineable in type.mineable.value) blockCountText.color = mineable.color;
      blockRepresentation.sprite = type.UIRepresentation;
    }

    public ToggleBinding border => _border;

    /// <summary>
    /// Stays None until setBlockType is called.
    /// </summary>
    public Option<BlockType> type { get; private set; } = Option<BlockType>.None;
    GameObject ICarouselItem.gameObject => gameObject;
  }
}
