/*
 * Fires the _onComplete code events once every object in _list is collected, meaning the
 * OnDestroyForwarder on it has emitted. Each object gets a future from its forwarder. All the
 * futures are sequenced into one future, which Start subscribes to and OnDestroy cancels.
 */
using System;
using System.Linq;
using Assets.modules.code_events.Events;
using AdvancedInspector;
using JetBrains.Annotations;
using com.tinylabproductions.TLPLib.Components.Forwarders;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Concurrent;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using com.tinylabproductions.TLPLib.validations;
using UnityEngine;

namespace Code.Blocks {
  public class ItemsToCollect : MonoBehaviour, IMB_Start, IMB_OnDestroy {
    [NotNull, NonEmpty, SerializeField] GameObject[] _list;

    [HideInInspector] public readonly LazyVal<CollectableGameObject[]> collectables;
    [HideInInspector] public readonly LazyVal<Future<Unit[]>> allItemsCollected;
    [NotNull, CreateDerived, SerializeField] CodeEvent[] _onComplete = F.emptyArray<CodeEvent>();

    /// <summary>
    /// Starts as an empty disposable so OnDestroy is harmless if Start never ran.
    /// </summary>
    IDisposable sub = F.emptyDisposable;

    private ItemsToCollect() {
      // Lazy because Unity assigns serialized fields like _list after the constructor runs, so
      // reading it here would see no data.
      collectables = F.lazy(() => _list.map(go => {
        var collectedFuture = 
          go.EnsureComponent<OnDestroyForwarder>().onEvent.toFuture();
        return new CollectableGameObject(go, collectedFuture);
      }));
      allItemsCollected = collectables.lazyMap(list => 
        list.Select(go => go.collected).sequence());
    }

    public void Start() =>
      sub = allItemsCollected.strict.onCompleteCancellable(_ => _onComplete.invoke());

    public void OnDestroy() => sub.Dispose();

    public struct CollectableGameObject {
      readonly GameObject go;
      public readonly Future<Unit> collected;
      Option<GameObject> _goOpt;
      public Option<GameObject> goOpt {
        get {
          // A destroyed GameObject tests false, so from then on this returns None and caches it.
          if (!go) _goOpt = Option<GameObject>.None;
          return _goOpt;
        }
      }

      public CollectableGameObject(GameObject go, Future<Unit> collected) {
        this.go = go;
        this.collected = collected;
        _goOpt = F.opt(go);
      }
    }
  }
}
