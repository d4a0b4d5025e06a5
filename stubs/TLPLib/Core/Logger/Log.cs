// Replacement for TLPLib's Log (Log.d with leveled logging), written from its callers; writes to UnityEngine.Debug.
using System;

namespace com.tinylabproductions.TLPLib.Logger {
  public enum LogLevel : byte { VERBOSE, INFO, WARN, ERROR }

  public interface ILog {
    bool willLog(LogLevel l);
    void verbose(object o, UnityEngine.Object context = null);
    void info(object o, UnityEngine.Object context = null);
    void warn(object o, UnityEngine.Object context = null);
    void error(object o, UnityEngine.Object context = null);
  }

  public static class Log {
    public static readonly ILog d = new UnityLog();

    public static bool isVerbose(this ILog log) => log.willLog(LogLevel.VERBOSE);
    public static bool isWarn(this ILog log) => log.willLog(LogLevel.WARN);
  }

  public sealed class UnityLog : ILog {
    public LogLevel level { get; } = LogLevel.INFO;
    public bool willLog(LogLevel l) => l >= level;

    public void verbose(object o, UnityEngine.Object context = null) => log(LogLevel.VERBOSE, o, context);
    public void info(object o, UnityEngine.Object context = null) => log(LogLevel.INFO, o, context);
    public void warn(object o, UnityEngine.Object context = null) => log(LogLevel.WARN, o, context);
    public void error(object o, UnityEngine.Object context = null) => log(LogLevel.ERROR, o, context);

    void log(LogLevel l, object o, UnityEngine.Object context) {
      if (!willLog(l)) return;
      var msg = $"[{DateTime.Now:HH:mm:ss.fff}|{l}]> {o}";
      if (l == LogLevel.ERROR) UnityEngine.Debug.LogError(msg, context);
      else if (l == LogLevel.WARN) UnityEngine.Debug.LogWarning(msg, context);
      else UnityEngine.Debug.Log(msg, context);
    }
  }
}
