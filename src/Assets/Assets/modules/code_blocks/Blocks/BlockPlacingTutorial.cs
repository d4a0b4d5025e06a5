/*
 * Tracks a block-placing tutorial made of target spots, each with events that fire when a block
 * lands on its grid cell. The caller passes the grid position of each newly placed block to
 * invokeEventsOnBlock. That method fires the events of matching spots, then checks every spot
 * against the grid and flips the exposed reactive flag to true once all of them are occupied.
 * Before-placing events are only exposed here for callers to run.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Reactive;
using com.tinylabproductions.TLPLib.unity_serialization;
using com.tinylabproductions.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks
{
    [System.Serializable]
    public class BlockPlacingTutorial
    {
        /// <summary>
        /// Starts false, and this class only ever sets it to true, so it never goes back to false.
        /// </summary>
        private readonly IRxRef<bool> _allBlocksPlacedRx = RxRef.a(false);
        public IRxVal<bool> allBlocksPlacedRx => _allBlocksPlacedRx;

        [SerializeField, CreateDerived, NotNull] private CodeEvent[] _beforePlacing;
        [SerializeField, NotNull, NonEmpty] private PlaceWithEvents[] _placesWithEvents;

        public void invokeEventsOnBlock(Point2D pos, BlockGridManager blockGridManager)
        {
            foreach (var placeWithEvents in _placesWithEvents)
            {
                // Matching happens in grid space: each target's world position is converted with
                // the same grid manager. Several spots that fall in one cell would all fire for a
                // single placement.
                if (pos == blockGridManager.worldToGridPos(placeWithEvents.blockPlace.position))
                    placeWithEvents.whenBlockPlaced.invoke();
            }
            //if all destinations are taken then we placed all the needed blocks for tutorial
            if (allBlocksPlaced(blockGridManager)) _allBlocksPlacedRx.value = true;
        }

        /// <summary>
        /// Counts a cell as done if any block occupies it, not only one placed during the tutorial.
        /// An empty target array makes this return true at once.
        /// </summary>
        private bool allBlocksPlaced(BlockGridManager blockGridManager)
        {
            foreach (var placeWithEvents in _placesWithEvents)
            {
                var pos = blockGridManager.worldToGridPos(placeWithEvents.blockPlace.position);
                if(!blockGridManager.isPositionTaken(pos)) return false;
            }
            return true;
        }

        [System.Serializable]
        public class PlaceWithEvents
        {
            [SerializeField, NotNull] private Transform _blockPlace;
            [SerializeField, NotNull, CreateDerived] private CodeEvent[] _whenBlockPlaced;
            
            public Transform blockPlace => _blockPlace;
            public CodeEvent[] whenBlockPlaced => _whenBlockPlaced;
        }

        public CodeEvent[] beforePlacing => _beforePlacing;
        public PlaceWithEvents[] placesWithEvents => _placesWithEvents;
    }

    /// <summary>
    /// Optional wrapper so a placing tutorial can be left unset in serialized data.
    /// </summary>
    [System.Serializable] public class UnityOptionBlockPlacingTutorial : com.tinylabproductions.TLPLib.unity_serialization.UnityOption<BlockPlacingTutorial>
    {
    }
}
