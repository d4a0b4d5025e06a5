/*
 * Describes an upgradable item: user-facing title and description, a preferences key, a starting
 * value and an ordered list of per-level data. The non-generic interface lets differently typed
 * upgradables be kept in one collection. Upgradable stores the five values read-only and gives
 * value equality over all of them, with a matching hash and == and != operators.
 */
using System;
using System.Collections.Immutable;

/// <summary>
/// Class in a downgraded form. It's used to keep type erased collection of
/// upgradables.
/// </summary>
public interface IUpgradable {
    string title { get; }
    string description { get; }
    string preferencesKey { get; }
}

/// <summary>
/// The constraint ties each level entry to the same Data type as initialValue, so levels and the
/// initial value describe the same kind of setting.
/// </summary>
public interface IUpgradable<Data, DataWithPrice> : IUpgradable
where DataWithPrice: LevelData<Data> {
    Data initialValue { get; }
    ImmutableList<DataWithPrice> levels { get; }
}

/// <summary>
/// Because this class is not intended to be serialized, it's to be treated
/// as immutable.
/// </summary>
public class Upgradable<Data, DataWithPrice> :
IUpgradable<Data, DataWithPrice>, IEquatable<Upgradable<Data, DataWithPrice>>
where DataWithPrice : LevelData<Data> {
    /// <summary>For displaying to the user.</summary>
    public string title { get; }
    /// <summary>For displaying to the user.</summary>
    public string description { get; }
    /// <summary>
    /// Where to save this upgradable to the preferences.
    /// </summary>
    public string preferencesKey { get; }

    public Data initialValue { get; }
    public ImmutableList<DataWithPrice> levels { get; }

    public Upgradable(
        string title, string description, string preferencesKey,
        Data initialValue, ImmutableList<DataWithPrice> levels
    ) {
        this.title = title;
        this.description = description;
        this.preferencesKey = preferencesKey;
        this.initialValue = initialValue;
        this.levels = levels;
    }

    public override string ToString() =>
        $"{nameof(Upgradable)}(" +
        $"{nameof(title)}: {title}, " +
        $"{nameof(description)}: {description}, " +
        $"{nameof(preferencesKey)}: {preferencesKey}, " +
        $"{nameof(initialValue)}: {initialValue}, " +
        $"{nameof(levels)}: {levels})";

    /// <summary>
    /// Folds the five fields in declaration order, multiplying by 397 before each XOR, so the field
    /// order affects the result; a null field contributes 0.
    /// </summary>
    public override int GetHashCode() {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ (title != null ? title.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (description != null ? description.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (preferencesKey != null ? preferencesKey.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (initialValue != null ? initialValue.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (levels != null ? levels.GetHashCode() : 0);
        return hashCode;
    }

    /// <summary>
    /// Precondition: other must be non-null, and initialValue is called directly; the object
    /// overload below filters null before reaching here.
    /// </summary>
    public bool Equals(Upgradable<Data, DataWithPrice> other) =>
        String.Equals(title, other.title)
        && String.Equals(description, other.description)
        && String.Equals(preferencesKey, other.preferencesKey)
        && initialValue.Equals(other.initialValue)
        && levels.Equals(other.levels);

    /// <summary>
    /// Returns false for null or any other type and true at once for the same reference; otherwise
    /// it defers to the typed Equals.
    /// </summary>
    public override bool Equals(object obj) =>
        obj != null
        && (ReferenceEquals(this, obj)
            || (obj is Upgradable<Data, DataWithPrice> && Equals((Upgradable<Data, DataWithPrice>) obj)));

    /// <summary>
    /// The two-argument Equals here resolves to object.Equals, which treats two nulls as equal and
    /// otherwise calls the override above.
    /// </summary>
    public static bool operator ==(Upgradable<Data, DataWithPrice> left, Upgradable<Data, DataWithPrice> right) => Equals(left, right);
    public static bool operator !=(Upgradable<Data, DataWithPrice> left, Upgradable<Data, DataWithPrice> right) => !Equals(left, right);
}
