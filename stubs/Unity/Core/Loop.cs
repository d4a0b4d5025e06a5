// Stand-in for Unity's player loop (Host API), Time, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine {
  public static class Host {
    public static void reset() {
      foreach (var g in Loop.gameObjects.ToArray()) if (g && g.transform.parentRaw == null) g.destroyNow();
      foreach (var g in Loop.gameObjects.ToArray()) if (g) g.destroyNow();
      Loop.gameObjects.Clear();
      Loop.behaviours.Clear();
      Loop.routines.Clear();
      Loop.destroys.Clear();
      Loop.physics.Clear();
      PlayerPrefs.DeleteAll();
      Resources.assets.Clear();
      Input.reset();
      Time.reset();
      Physics2D.reset();
    }

    public static void step(float dt = 1f / 60f) {
      Time.frameCount++;
      Time.unscaledT += dt;
      Time.dt = dt * Time.timeScale;
      Time.t += Time.dt;
      Input.beginFrame();
      Loop.starts();
      // Runs every fixed step that the elapsed time allows, with no cap, and deltaTime is never
      // clamped; Unity limits both through Time.maximumDeltaTime.
      while (Time.fixedT + Time.fixedDeltaTime <= Time.t + 1e-6) {
        Time.fixedT += Time.fixedDeltaTime;
        Time.inFixed = true;
        try {
          Loop.message("FixedUpdate");
          var ps = Loop.physics.OrderBy(p => p is Rigidbody2D ? 1 : 0).ToArray();
          foreach (var p in ps) if (p) p.fixedStep(Time.fixedDeltaTime);
          foreach (var b in ps.OfType<Rigidbody2D>().OrderBy(b => b.depth())) if (b) b.applyPose();
          Loop.resume(c => c.wait is WaitForFixedUpdate);
        }
        finally { Time.inFixed = false; }
      }
      Loop.starts();
      Loop.message("Update");
      Loop.resume(c => c.frame < Time.frameCount && c.wait switch {
        WaitForSeconds _ => Time.time >= c.until, WaitForFixedUpdate _ => false, Coroutine co => co.done, _ => true
      });
      Loop.message("LateUpdate");
      Loop.endOfFrame();
    }

    public static void steps(int frames, float dt = 1f / 60f) {
      for (int i = 0; i < frames; i++) step(dt);
    }

    public static void setKey(KeyCode key, bool down) => Input.set(key, down);
    public static void setMouse(Vector3 screenPos) => Input.mousePosition = screenPos;
    public static GameObject prefab(string name, params Type[] components) => new GameObject(name, components) { asset = true };
    public static void setResource(string path, Object asset) => Resources.assets[path] = asset;
  }

  static class Loop {
    internal static readonly List<GameObject> gameObjects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> routines = new List<Coroutine>();
    internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
    internal static readonly List<Component> physics = new List<Component>();

    internal static void scheduleDestroy(Object o, double at) => destroys.Add((o, at));

    internal static void starts() {
      foreach (var b in behaviours.ToArray())
        if (!b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Messages.call(b, "Start"); }
    }

    internal static void message(string name) {
      foreach (var b in behaviours.ToArray()) {
        if (!b.started || !b.isActiveAndEnabled || b.destroyed) continue;
        var m = Messages.find(b.GetType(), name, 0);
        if (m != null) Messages.invoke(b, m, Array.Empty<object>());
      }
    }

    internal static void resume(Func<Coroutine, bool> ready) {
      foreach (var c in routines.ToArray())
        if (!c.done && ready(c)) c.advance();
    }

    internal static void endOfFrame() {
      var due = destroys.Where(d => d.at <= Time.t + 1e-6).ToList();
      destroys.RemoveAll(d => d.at <= Time.t + 1e-6);
      foreach (var d in due) if (d.obj) d.obj.destroyNow();
      gameObjects.RemoveAll(g => g.destroyed);
      behaviours.RemoveAll(b => b.destroyed);
      routines.RemoveAll(c => c.done);
      physics.RemoveAll(p => p.destroyed);
    }
  }

  public static class Time {
    internal static bool inFixed;
    internal static double t, fixedT, unscaledT;
    internal static float dt;
    public static float time => (float) (inFixed ? fixedT : t);
    public static float deltaTime => inFixed ? fixedDeltaTime : dt;
    public static float fixedTime => (float) fixedT;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float unscaledTime => (float) unscaledT;
    public static float timeScale { get; set; } = 1f;
    public static int frameCount { get; internal set; }
    internal static void reset() {
      t = fixedT = unscaledT = 0;
      dt = 0;
      fixedDeltaTime = 0.02f;
      timeScale = 1f;
      frameCount = 0;
      inFixed = false;
    }
  }

  public class YieldInstruction { }
  public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }
  public sealed class WaitForFixedUpdate : YieldInstruction { }

  public sealed class Coroutine : YieldInstruction {
    internal MonoBehaviour owner;
    internal IEnumerator root;
    readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object wait;
    internal double until;
    internal int frame;
    internal bool done;

    internal static Coroutine start(MonoBehaviour owner, IEnumerator routine) {
      var c = new Coroutine { owner = owner, root = routine };
      c.stack.Push(routine);
      Loop.routines.Add(c);
      c.advance();
      return c;
    }

    internal void advance() {
      while (!done) {
        if (stack.Count == 0) { finish(); return; }
        var top = stack.Peek();
        bool moved;
        try { moved = top.MoveNext(); }
        catch (Exception e) { Debug.LogException(e); finish(); return; }
        if (done) return;
        if (!moved) { stack.Pop(); continue; }
        var y = top.Current;
        if (y is IEnumerator inner) { stack.Push(inner); continue; }
        if (y is Coroutine co && co.done) continue;
        wait = y;
        frame = Time.frameCount;
        if (y is WaitForSeconds ws) until = Time.time + ws.seconds;
        return;
      }
    }

    internal void stop() { if (!done) finish(); }
    void finish() {
      done = true;
      stack.Clear();
      foreach (var c in Loop.routines.ToArray()) if (!c.done && c.wait == this) c.advance();
    }
  }
}
