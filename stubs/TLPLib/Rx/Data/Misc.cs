// Replacement for TLPLib's config parser (JSON tree with typed parsers), resource references/loaders, PathStr and GameObjectPool, written from their callers.
using System;
using System.Collections.Generic;
using System.Text.Json;
using com.tinylabproductions.TLPLib.Filesystem;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;

namespace com.tinylabproductions.TLPLib.Configuration {
  public sealed class ConfigPath {
    public static readonly ConfigPath root = new ConfigPath("");
    public readonly string path;
    public ConfigPath(string path) { this.path = path; }
    public static ConfigPath operator /(ConfigPath p, string key) => new ConfigPath(p.path.Length == 0 ? key : $"{p.path}.{key}");
    public override string ToString() => path.Length == 0 ? "<root>" : path;
  }

  public sealed class ConfigLookupException : Exception {
    public ConfigLookupException(ConfigPath path, string message) : base($"Config error at {path}: {message}") { }
  }

  public sealed class Config {
    public delegate A Parser<out A>(ConfigPath path, JsonElement node);

    readonly ConfigPath path;
    readonly JsonElement node;

    Config(ConfigPath path, JsonElement node) { this.path = path; this.node = node; }

    public static A parse<A>(string json, Parser<A> parser) {
      using (var doc = JsonDocument.Parse(json)) return parser(ConfigPath.root, doc.RootElement.Clone());
    }

    static Parser<A> of<A>(string expected, Func<JsonElement, bool> accepts, Func<JsonElement, A> get) => (path, node) => {
      if (!accepts(node)) throw new ConfigLookupException(path, $"expected {expected}, got {node.ValueKind}");
      try { return get(node); }
      catch (FormatException e) { throw new ConfigLookupException(path, e.Message); }
    };

    public static readonly Parser<Config> configParser = (path, node) =>
      node.ValueKind == JsonValueKind.Object ? new Config(path, node) : throw new ConfigLookupException(path, $"expected an object, got {node.ValueKind}");
    public static readonly Parser<int> intParser = of("an int", n => n.ValueKind == JsonValueKind.Number, n => n.GetInt32());
    public static readonly Parser<bool> boolParser =
      of("a bool", n => n.ValueKind == JsonValueKind.True || n.ValueKind == JsonValueKind.False, n => n.GetBoolean());

    public A get<A>(string key, Parser<A> parser) =>
      node.TryGetProperty(key, out var v) ? parser(path / key, v) : throw new ConfigLookupException(path / key, "missing key");
  }

  public static class ConfigExts {
    public static Config.Parser<B> map<A, B>(this Config.Parser<A> parser, Fn<ConfigPath, A, B> f) =>
      (path, node) => f(path, parser(path, node));
  }
}

namespace com.tinylabproductions.TLPLib.Filesystem {
  public readonly struct PathStr {
    public readonly string path;
    public PathStr(string path) { this.path = path; }
    public static PathStr operator /(PathStr p, string child) => new PathStr($"{p.path.TrimEnd('/')}/{child}");
    public override string ToString() => path;
  }
}

namespace com.tinylabproductions.TLPLib.ResourceReference {
  public abstract class ResourceReference<A> : ScriptableObject where A : UnityEngine.Object {
    public A reference;
  }

  public interface IAssetLoader<out A> {
    string assetRuntimeResourcePath { get; }
    A loadSync();
  }

  public sealed class AssetLoader<A> : IAssetLoader<A> where A : UnityEngine.Object {
    public string assetRuntimeResourcePath { get; }

    public AssetLoader(string assetName, string assetRuntimeResourceDirectory, PathStr assetEditorResourceDirectory) {
      assetRuntimeResourcePath = $"{assetRuntimeResourceDirectory}/{assetName}";
    }

    public A loadSync() {
      var a = Resources.Load<A>(assetRuntimeResourcePath);
      if (!a) throw new InvalidOperationException($"Resource '{assetRuntimeResourcePath}' of type {typeof(A).Name} not found");
      return a;
    }

    public IAssetLoader<B> map<B>(Func<A, B> f) => new Mapped<B>(this, f);

    sealed class Mapped<B> : IAssetLoader<B> {
      readonly AssetLoader<A> loader;
      readonly Func<A, B> f;
      public Mapped(AssetLoader<A> loader, Func<A, B> f) { this.loader = loader; this.f = f; }
      public string assetRuntimeResourcePath => loader.assetRuntimeResourcePath;
      public B loadSync() => f(loader.loadSync());
    }
  }
}

namespace com.tinylabproductions.TLPLib.Pools {
  public sealed class GameObjectPool<A> {
    readonly Func<A> create;
    readonly Func<A, GameObject> toGameObject;
    readonly Stack<A> free = new Stack<A>();

    public GameObjectPool(Func<A> create, Func<A, GameObject> toGameObject) {
      this.create = create;
      this.toGameObject = toGameObject;
    }

    public A borrow() {
      while (free.Count > 0) {
        var a = free.Pop();
        var go = toGameObject(a);
        if (go) { go.SetActive(true); return a; }
      }
      var created = create();
      toGameObject(created).SetActive(true);
      return created;
    }

    public void release(A a) {
      var go = toGameObject(a);
      if (!go) return;
      go.SetActive(false);
      free.Push(a);
    }
  }
}
