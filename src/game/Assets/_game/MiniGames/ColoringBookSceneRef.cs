/*
 * Concrete scene reference for the coloring book scene, typed to its ColoringBookBinding
 * component.
 */
using System;
using com.tinylabproductions.TLPLib.Data;

namespace Assets.Code.MiniGames {
  [Serializable] public class ColoringBookSceneRef : RuntimeSceneRefWithComponent<ColoringBookBinding> {}
}
