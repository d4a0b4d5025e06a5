// Replacement for Smooth.Pools' ListPool<T>: a small pool of cleared lists, borrowed through a disposable handle.
using System;
using System.Collections.Generic;

namespace Smooth.Pools {
  public sealed class ListPool<T> {
    public static readonly ListPool<T> Instance = new ListPool<T>();
    readonly Stack<List<T>> free = new Stack<List<T>>();

    List<T> Borrow() => free.Count > 0 ? free.Pop() : new List<T>();

    void Release(List<T> list) {
      list.Clear();
      free.Push(list);
    }

    public Disposable<List<T>> BorrowDisposable() => new Disposable<List<T>>(Borrow(), Release);
  }

  public sealed class Disposable<T> : IDisposable {
    public readonly T value;
    readonly Action<T> release;
    bool released;

    public Disposable(T value, Action<T> release) {
      this.value = value;
      this.release = release;
    }

    public void Dispose() {
      if (released) return;
      released = true;
      release(value);
    }
  }
}
