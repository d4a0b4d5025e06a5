/*
 * Pairs a mini game select button with a scene reference of type A, which must derive from
 * RuntimeSceneRef; subclasses choose the concrete reference type.
 */
using System;
using com.tinylabproductions.TLPLib.Data;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  [Serializable]
  public abstract class MiniGameButtonWithRuntimeSceneRef<A> where A : RuntimeSceneRef {
    [SerializeField] [NotNull] MiniGameSelectButton _button;
    [SerializeField] [NotNull] A _sceneRef;

    public MiniGameSelectButton button => _button;
    public A sceneRef => _sceneRef;
  }
}
