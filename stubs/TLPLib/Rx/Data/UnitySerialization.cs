// Replacement for TLPLib's unity_serialization (serializable option/either), scene references and validation attributes, written from their callers.
using System;
using com.tinylabproductions.TLPLib.Components;
using com.tinylabproductions.TLPLib.Data.scenes;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace com.tinylabproductions.TLPLib.unity_serialization {
  [Serializable]
  public class UnityOption<A> {
    [SerializeField] bool _isSome;
    [SerializeField] A _value;

    public UnityOption() { }
    public UnityOption(Option<A> value) {
      _isSome = value.isSome;
      _value = value.__unsafeGetValue;
    }

    public bool isSome => _isSome && (!(_value is UnityEngine.Object o) || o);
    public Option<A> value => isSome ? new Option<A>(_value) : Option<A>.None;
    public A __unsafeGetValue => _value;

    public static implicit operator Option<A>(UnityOption<A> o) => o == null ? Option<A>.None : o.value;
    public override string ToString() => $"UnityOption({value})";
  }

  [Serializable] public class UnityOptionInt : UnityOption<int> { }
  [Serializable] public class UnityOptionULong : UnityOption<ulong> { }
  [Serializable] public class UnityOptionText : UnityOption<Text> { }
  [Serializable] public class UnityOptionGameObject : UnityOption<GameObject> { }
  [Serializable] public class UnityOptionUIClickForwarder : UnityOption<UIClickForwarder> { }

  [Serializable]
  public abstract class UnityEither<A, B> {
    protected sealed class Description {
      public Description(string text) { }
    }

    protected abstract Description isADescription { get; }
  }
}

namespace com.tinylabproductions.TLPLib.validations {
  [AttributeUsage(AttributeTargets.Field)] public sealed class NonEmptyAttribute : Attribute { }
  [AttributeUsage(AttributeTargets.Field)] public sealed class UniqueGuidAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class UniqueValueAttribute : Attribute {
    public readonly string category;
    public UniqueValueAttribute(string category) { this.category = category; }
  }
}

namespace com.tinylabproductions.TLPLib.Data {
  [Serializable]
  public class RuntimeSceneRef {
    [SerializeField] string _sceneName = "";

    public RuntimeSceneRef() { }
    public RuntimeSceneRef(UnityEngine.Object scene) { _sceneName = scene.name; }

    public SceneName sceneName => new SceneName(_sceneName);
    public override string ToString() => $"RuntimeSceneRef({_sceneName})";
  }

  [Serializable]
  public class RuntimeSceneRefWithComponent<A> : RuntimeSceneRef {
    public RuntimeSceneRefWithComponent() { }
    public RuntimeSceneRefWithComponent(UnityEngine.Object scene) : base(scene) { }
  }
}
