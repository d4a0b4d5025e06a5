/*
 * An asset describing a puzzle: the source texture, an optional seed, the number of columns and
 * rows, and the puzzle's height in world units. It can be created from the asset menu.
 */
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.modules.puzzle {
  [CreateAssetMenu]
  public class PuzzleBox : ScriptableObject {
    [NotNull] public Texture texture;
    [SerializeField, NotNull] UnityOptionULong _seed;
    public Option<ulong> seed => _seed;

    [FormerlySerializedAs("puzzleWidth")]
    public int puzzleColumnCount;
    [FormerlySerializedAs("puzzleHeight")]
    public int puzzleRowCount;
    public float puzzleWorldHeight;
  }
}
