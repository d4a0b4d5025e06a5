using System;
using com.beltelor.TLPLib.Data;

namespace Assets.Code.MiniGames {
  [Serializable] public class ColoringBookSceneRef : RuntimeSceneRefWithComponent<ColoringBookBinding> {}
}
