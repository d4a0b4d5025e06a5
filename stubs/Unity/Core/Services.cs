// Stand-in for Unity's Input (keys set by the host), PlayerPrefs (in memory), Debug (to Console), Gizmos (nothing), Application, Resources, TextAsset, WWW (no network).
using System;
using System.Collections.Generic;
namespace UnityEngine {
  public enum KeyCode { Escape = 27, R = 114, RightArrow = 275, LeftArrow = 276, Mouse0 = 323 }

  public static class Input {
    static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>(),
      down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
    internal static void set(KeyCode k, bool isDown) { if (isDown) held.Add(k); else held.Remove(k); }
    internal static void beginFrame() {
      down.Clear(); up.Clear();
      foreach (var k in held) if (!last.Contains(k)) down.Add(k);
      foreach (var k in last) if (!held.Contains(k)) up.Add(k);
      last.Clear(); last.UnionWith(held);
    }
    internal static void reset() { held.Clear(); last.Clear(); down.Clear(); up.Clear(); mousePosition = Vector3.zero; }
    public static Vector3 mousePosition { get; internal set; }
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
  }

  public static class PlayerPrefs {
    static readonly Dictionary<string, object> values = new Dictionary<string, object>();
    static T get<T>(string key, T defaultValue) => values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
    public static int GetInt(string key, int defaultValue = 0) => get(key, defaultValue);
    public static string GetString(string key, string defaultValue = "") => get(key, defaultValue);
    public static void SetInt(string key, int value) => values[key] = value;
    public static void SetString(string key, string value) => values[key] = value;
    public static bool HasKey(string key) => values.ContainsKey(key);
    public static void DeleteAll() => values.Clear();
    /// <summary>
    /// Does nothing in this stub, so values live only in memory and are lost when the process ends,
    /// whereas Unity writes them to disk.
    /// </summary>
    public static void Save() { }
  }

  public static class Debug {
    public static void Log(object message, Object context = null) => Console.WriteLine(message);
    public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + message);
    public static void LogException(Exception exception, Object context = null) => Console.WriteLine("Exception: " + exception);
    public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
  }

  public static class Gizmos {
    public static void DrawLine(Vector3 from, Vector3 to) { }
  }

  public static class Application {
    /// <summary>
    /// Both values are fixed in this stub, so code always runs as in a player build and never takes
    /// editor-only paths.
    /// </summary>
    public static bool isPlaying => true;
    public static bool isEditor => false;
    public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);
  }

  public class TextAsset : Object {
    public TextAsset(string text) { this.text = text; }
    public string text { get; }
  }

  public sealed class WWW {
    public WWW(string url) { }
  }

  public static class Resources {
    internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
    public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var a) ? a as T : null;
  }
}
