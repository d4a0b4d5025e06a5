// Replacement for TLPLib's PrefVal (reactive values kept in UnityEngine.PlayerPrefs) and SerializedRW, written from their callers.
using System;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using UnityEngine;

namespace com.tinylabproductions.TLPLib.Data {
  public interface ISerializedRW<A> {
    string serialize(A a);
    Option<A> deserialize(string s);
  }

  public static class SerializedRW {
    sealed class Lambda<A> : ISerializedRW<A> {
      readonly Func<A, string> ser;
      readonly Func<string, Option<A>> deser;
      public Lambda(Func<A, string> ser, Func<string, Option<A>> deser) { this.ser = ser; this.deser = deser; }
      public string serialize(A a) => ser(a);
      public Option<A> deserialize(string s) {
        try { return deser(s); }
        catch (Exception) { return Option<A>.None; }
      }
    }

    public static readonly ISerializedRW<byte> byte_ = new Lambda<byte>(
      b => b.ToString(CultureInfo.InvariantCulture), s => F.some(byte.Parse(s, CultureInfo.InvariantCulture))
    );

    public static readonly ISerializedRW<ushort> uShort = new Lambda<ushort>(
      b => b.ToString(CultureInfo.InvariantCulture), s => F.some(ushort.Parse(s, CultureInfo.InvariantCulture))
    );

    public static ISerializedRW<B> mapTry<A, B>(this ISerializedRW<A> rw, Func<A, B> mapper, Func<B, A> comapper) =>
      new Lambda<B>(b => rw.serialize(comapper(b)), s => rw.deserialize(s).map(mapper));
  }

  public class PrefVal<A> : RxRef<A> {
    readonly Action<A> write;

    public PrefVal(A initValue, Action<A> write) : base(initValue) { this.write = write; }

    public override A value {
      get => _value;
      set { if (set(value)) write(value); }
    }

    public void save() => PlayerPrefs.Save();
  }

  public static class PrefVal {
    public static readonly PrefValStorage player = new PrefValStorage();
  }

  public sealed class PrefValStorage {
    public PrefVal<int> integer(string key, int defaultValue) =>
      new PrefVal<int>(PlayerPrefs.GetInt(key, defaultValue), v => PlayerPrefs.SetInt(key, v));

    public PrefVal<bool> boolean(string key, bool defaultValue) =>
      new PrefVal<bool>(PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0, v => PlayerPrefs.SetInt(key, v ? 1 : 0));

    public PrefVal<DateTime> dateTime(string key, DateTime defaultValue) =>
      custom(key, defaultValue, dateTimeRW);

    public PrefVal<A> custom<A>(string key, A defaultValue, ISerializedRW<A> rw) {
      var initial = PlayerPrefs.HasKey(key)
        ? rw.deserialize(PlayerPrefs.GetString(key)).getOrElse(defaultValue)
        : defaultValue;
      return new PrefVal<A>(initial, v => PlayerPrefs.SetString(key, rw.serialize(v)));
    }

    public PrefVal<ImmutableHashSet<A>> hashSet<A>(string key, ISerializedRW<A> rw) =>
      custom(key, ImmutableHashSet<A>.Empty, new HashSetRW<A>(rw));

    static readonly ISerializedRW<DateTime> dateTimeRW = new DateTimeRW();

    sealed class DateTimeRW : ISerializedRW<DateTime> {
      public string serialize(DateTime a) => a.Ticks.ToString(CultureInfo.InvariantCulture);
      public Option<DateTime> deserialize(string s) =>
        long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var t) ? F.some(new DateTime(t)) : Option<DateTime>.None;
    }

    sealed class HashSetRW<A> : ISerializedRW<ImmutableHashSet<A>> {
      readonly ISerializedRW<A> rw;
      public HashSetRW(ISerializedRW<A> rw) { this.rw = rw; }
      public string serialize(ImmutableHashSet<A> set) => JsonSerializer.Serialize(set.Select(rw.serialize).ToArray());
      public Option<ImmutableHashSet<A>> deserialize(string s) {
        try {
          var items = JsonSerializer.Deserialize<string[]>(s).Select(rw.deserialize).ToArray();
          return items.All(o => o.isSome) ? F.some(items.Select(o => o.get).ToImmutableHashSet()) : Option<ImmutableHashSet<A>>.None;
        }
        catch (JsonException) { return Option<ImmutableHashSet<A>>.None; }
      }
    }
  }
}
