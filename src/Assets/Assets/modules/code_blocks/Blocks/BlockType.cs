/*
 * Defines block kinds as ScriptableObject assets. An abstract base holds placement cost, inventory
 * cap, UI sprite, the block prefab and optional mining data, while small subclasses only fix
 * whether a block can be replaced or destroyed. Mining data gives hit points, the required tool, a
 * tint colour, the units one mine yields, and optionally which block type goes into the inventory.
 * The base validates itself by checking that its prefab points back to this same asset.
 */
using System.Collections.Generic;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.unity_serialization;
using com.tinylabproductions.TLPLib.Utilities;
using AdvancedInspector;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Code.Blocks {
/// <summary>
/// Inherits the undestroyable flags unchanged, so laser blocks are neither replaceable nor
/// destroyable.
/// </summary>
[CreateAssetMenu(menuName = "Minecraft/Block Type Laser")]
public class BlockTypeLaser : BlockTypeUndestroyable
{
}
[CreateAssetMenu(menuName = "Minecraft/Block Type Replaceable")]
public class BlockTypeReplaceable : BlockType
{
	public override bool replaceable => true;
}
/// <summary>
/// Overrides both flags; it and its laser subclass are the only kinds here whose destroyable is
/// false.
/// </summary>
[CreateAssetMenu(menuName = "Minecraft/Block Type Undestroyable")]
public class BlockTypeUndestroyable : BlockType
{
	public override bool replaceable => false;
	public override bool destroyable => false;
}
/// <summary>
/// Not replaceable, but it keeps the default destroyable value of true.
/// </summary>
[CreateAssetMenu(menuName = "Minecraft/Block Type Craftable")]
public class BlockTypeCraftable : BlockType
{
	public override bool replaceable => false;
}

public abstract class BlockType : UnityEngine.ScriptableObject, OnObjectValidate {
    [UnityEngine.SerializeField] private uint _costToPlace = 1;
    /// <summary>
    /// The help text notes that mining can yield a different type, so each type carries its own cap
    /// for the blocks received.
    /// </summary>
    [UnityEngine.SerializeField] [Help(HelpType.Info, "How many blocks can you have in your inventory.\n\nThis is here, because when you mine a mineable block you might get another kind of block instead of the one you just mined.")] private uint _maxSizeInInventory = 20;
    
    public System.Collections.Generic.IEnumerable<com.tinylabproductions.TLPLib.Data.ErrorMsg> 
    onObjectValidate(UnityEngine.Object containingComponent)
    {
        // Enforces a two-way link in which the prefab's blockType must be this asset; otherwise
        // one error naming both sides is yielded. Being an iterator, the check runs only when the
        // result is enumerated.
        if (_baseBlock.blockType != this)
        {
            yield return new ErrorMsg(
                $"Block {_baseBlock} should have its {nameof(Block.blockType)} set to {this}, " +
                $"but it was {_baseBlock.blockType}", containingComponent
            );
        }
    }

    [UnityEngine.SerializeField, NotNull] private UnityEngine.Sprite _UIRepresentation;
    public abstract bool replaceable { get; }
    public UnityEngine.Sprite UIRepresentation => _UIRepresentation;

    [UnityEngine.SerializeField, NotNull] private Block _baseBlock;
    [UnityEngine.SerializeField, NotNull] private UnityOptionMineable _mineable;

    public Block baseBlock => _baseBlock;
    public UnityOptionMineable mineable => _mineable;
    public uint costToPlace => _costToPlace;

    public uint maxSizeInInventory => _maxSizeInInventory;

    /// <summary>
    /// Virtual with a true default, so only subclasses that override it become undestroyable.
    /// </summary>
    public virtual bool destroyable => true;
    
    [System.Serializable] public class UnityOptionMineable : UnityOption<Mineable>
    {
    }

    /// <summary>
    /// Mining settings compared by value, with equality covering all five fields.
    /// </summary>
    [System.Serializable]
    public class Mineable : System.IEquatable<Mineable>
    {
        public Mineable(
            float _blockHp, UnityOptionObtainableBlock _obtainableBlock, uint _singleMineValue, MiningTools.MiningTool _mineableWith, UnityEngine.Color _color
        ) {
            this._blockHp = _blockHp;
            this._obtainableBlock = _obtainableBlock;
            this._singleMineValue = _singleMineValue;
            this._mineableWith = _mineableWith;
            this._color = _color;
        }

        [UnityEngine.SerializeField] private float _blockHp;
        [UnityEngine.SerializeField] [Help(HelpType.Info, "Block that you get into inventory")] private UnityOptionObtainableBlock _obtainableBlock;
        [UnityEngine.SerializeField] private MiningTools.MiningTool _mineableWith;
        [UnityEngine.SerializeField, Help(HelpType.Info, "Amount of blocks you will mine.")] private uint _singleMineValue = 1;
        [UnityEngine.SerializeField] private UnityEngine.Color _color = UnityEngine.Color.white;
        public override string ToString() => $"{nameof(Mineable)}" +
                                             $"({nameof(_blockHp)}: {_blockHp}, " +
                                             $"{nameof(_obtainableBlock)}: {_obtainableBlock}, " +
                                             $"{nameof(_singleMineValue)}: {_singleMineValue}, " +
                                             $"{nameof(_mineableWith)}: {_mineableWith}, " +
                                             $"{nameof(_color)}: {_color})";
        /// <summary>
        /// Multiplies the running hash by 397 before each XOR; unchecked lets that multiplication
        /// wrap instead of throwing. Casting the uint yield count to int wraps values above
        /// int.MaxValue to negatives, which still hashes consistently.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                int hashCode = 0;
                hashCode = (hashCode * 397) ^ _blockHp.GetHashCode();
                hashCode = (hashCode * 397) ^ (_obtainableBlock == null ? 0 : _obtainableBlock.GetHashCode());
                hashCode = (hashCode * 397) ^ (int) _singleMineValue;
                hashCode = (hashCode * 397) ^ _mineableWith.GetHashCode();
                hashCode = (hashCode * 397) ^ _color.GetHashCode();
                return hashCode;
            }
        }
        /// <summary>
        /// Floats and colours use exact equality, so the smallest difference in hit points or tint
        /// makes two settings unequal.
        /// </summary>
        public bool Equals(Mineable other) => _blockHp.Equals(other._blockHp) && _obtainableBlock.Equals(other._obtainableBlock) && _singleMineValue == other._singleMineValue && _mineableWith.Equals(other._mineableWith) && _color.Equals(other._color);
        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Mineable && Equals((Mineable) obj);
        }
        /// <summary>
        /// Routes through the static object.Equals, which returns true for the same reference and
        /// false when exactly one side is null, and only then calls the virtual Equals.
        /// </summary>
        public static bool operator ==(Mineable left, Mineable right) => System.Object.Equals(left, right);
        public static bool operator !=(Mineable left, Mineable right) => !System.Object.Equals(left, right);
        public float blockHp => _blockHp;
        public UnityOptionObtainableBlock obtainableBlock => _obtainableBlock;
        public uint singleMineValue => _singleMineValue;
        public MiningTools.MiningTool mineableWith => _mineableWith;
        public UnityEngine.Color color => _color;

        /// <summary>
        /// Optional wrapper, so a mineable block may give nothing to the inventory.
        /// </summary>
        [System.Serializable] public class UnityOptionObtainableBlock : UnityOption<ObtainableBlock> { }

        [System.Serializable]
        public class ObtainableBlock
        {
            /// <summary>
            /// Optional effect, named for the case where the inventory has no room for the obtained
            /// block.
            /// </summary>
            [UnityEngine.SerializeField] private UnityOptionBlockEffect _inventoryIsFullEffect;
            [UnityEngine.SerializeField, NotNull] private BlockType _blockType;

            public UnityOptionBlockEffect inventoryIsFullEffect => _inventoryIsFullEffect;
            public BlockType blockType => _blockType;
        }
    }
}
}
