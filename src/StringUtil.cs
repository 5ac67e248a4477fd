using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// String helpers: null-safe tests, ordinal comparisons and hashes, case normalization, conversions.
/// </summary>
internal static partial class StringUtil
{
    private static readonly Dictionary<string, string> normalized = new Dictionary<string, string>();
    private static long uniqueId;

    #region Tests
    public static bool IsNullOrEmpty(string value) => string.IsNullOrEmpty(value);

    public static bool IsEmpty(string value) => string.IsNullOrEmpty(value);

    public static bool IsEmptyText(string value) => string.IsNullOrEmpty(value);

    public static bool HasNoText(string value) => string.IsNullOrEmpty(value);

    public static bool IsBlank(string value) => string.IsNullOrWhiteSpace(value);

    public static bool IsNullOrBlank(string value) => string.IsNullOrWhiteSpace(value);

    /// <summary>Does <paramref name="source"/> contain <paramref name="find"/> at <paramref name="startIndex"/>?</summary>
    public static bool kod(string source, int startIndex, string find)
    {
        return source != null && find != null && startIndex >= 0 && startIndex <= source.Length - find.Length
            && string.CompareOrdinal(source, startIndex, find, 0, find.Length) == 0;
    }
    #endregion

    #region Defaults
    private static bool IsMissing(string value, bool blank) => blank ? string.IsNullOrWhiteSpace(value) : string.IsNullOrEmpty(value);

    /// <summary>Returns <paramref name="defaultValue"/> when <paramref name="value"/> is empty (or blank, if <paramref name="blank"/>).</summary>
    public static string OrDefault(string value, string defaultValue, bool blank = false) => IsMissing(value, blank) ? defaultValue : value;

    public static string IfEmpty(string value, string defaultValue, bool blank) => OrDefault(value, defaultValue, blank);

    public static string DefaultIfEmpty(string value, string defaultValue, bool blank) => OrDefault(value, defaultValue, blank);

    public static string Coalesce(string value, string defaultValue, bool blank) => OrDefault(value, defaultValue, blank);

    /// <summary>Trims <paramref name="value"/>; returns <paramref name="defaultValue"/> when nothing is left.</summary>
    public static string TrimOrDefault(string value, string defaultValue, bool blank) => IsMissing(value, blank) ? defaultValue : value.Trim();

    public static string CoalesceNull(string value, string defaultValue) => value ?? defaultValue;

    public static string NotNull(string value, string defaultValue) => value ?? defaultValue;

    public static string OrEmpty(string value, string defaultValue) => value ?? defaultValue;

    public static char CharAt(string value, int index, char defaultValue) => value != null && index >= 0 && index < value.Length ? value[index] : defaultValue;
    #endregion

    #region Comparison and hashing
    public static int Compare(string left, string right) => string.CompareOrdinal(left, right);

    public static int CompareOrdinal(string left, string right) => string.CompareOrdinal(left, right);

    public static int Compare(char left, char right, bool ignoreCase) =>
        ignoreCase ? char.ToUpperInvariant(left).CompareTo(char.ToUpperInvariant(right)) : left.CompareTo(right);

    /// <summary>Compares count characters of left from leftIndex with at most rightCount of right from rightIndex.</summary>
    public static int Compare(string left, int leftIndex, int leftCount, string right, int rightIndex, int rightCount, bool ignoreCase)
    {
        int result = string.Compare(left, leftIndex, right, rightIndex, Math.Min(leftCount, rightCount), ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        return result != 0 ? result : leftCount.CompareTo(rightCount);
    }

    public static int CompareStrings(string left, string right) => string.CompareOrdinal(left, right);

    public static int Comparer(string left, string right) => string.CompareOrdinal(left, right);

    public static int OrdinalComparer(string left, string right) => string.CompareOrdinal(left, right);

    public static int OrdinalComparison(string left, string right) => string.CompareOrdinal(left, right);

    public static int OrdinalCompare(string left, string right) => string.CompareOrdinal(left, right);

    public static bool AreEqual(string left, string right) => string.Equals(left, right, StringComparison.Ordinal);

    public static bool EqualStrings(string left, string right) => string.Equals(left, right, StringComparison.Ordinal);

    public static bool EqualsOrdinal(string left, string right) => string.Equals(left, right, StringComparison.Ordinal);

    public static bool OrdinalEquality(string left, string right) => string.Equals(left, right, StringComparison.Ordinal);

    public static bool KeyComparer(string left, string right) => string.Equals(left, right, StringComparison.Ordinal);

    public static bool KeyEquality(string left, string right) => string.Equals(left, right, StringComparison.Ordinal);

    public static bool ValueComparer(string left, string right) => string.Equals(left, right, StringComparison.Ordinal);

    public static bool ValueEquality(object left, object right) => Equals(left, right);

    public static bool knz(string left, string right) => string.Equals(left, right, StringComparison.Ordinal);

    public static bool SameOrdinal(string left, string right) => string.Equals(left, right, StringComparison.Ordinal);

    /// <summary>FNV-1a hash of the UTF-16 code units; the same in every process (0 for null).</summary>
    public static int GetStableHash(string value)
    {
        if (value == null)
            return 0;
        uint hash = 2166136261;
        for (int i = 0; i < value.Length; i++)
            hash = (hash ^ value[i]) * 16777619;
        return (int)hash;
    }

    public static int GetHash(string value) => GetStableHash(value);

    public static int HashString(string value) => GetStableHash(value);

    public static int HashOrdinal(string value) => GetStableHash(value);

    public static int Hasher(string value) => GetStableHash(value);

    public static int KeyHash(string value) => GetStableHash(value);

    public static int KeyHasher(string value) => GetStableHash(value);

    public static int OrdinalHash(string value) => GetStableHash(value);

    public static int koa(string value) => GetStableHash(value);
    #endregion

    #region Case
    public static string ToLower(string value) => value?.ToLowerInvariant();

    public static char ToLower(char value) => char.ToLowerInvariant(value);

    public static string ToLowerCase(string value) => value?.ToLowerInvariant();

    public static string LowerCase(string value) => value?.ToLowerInvariant();

    public static string ToUpper(string value) => value?.ToUpperInvariant();

    public static string kof(string value) => value?.ToUpperInvariant();

    /// <summary>The value, or the default when it is null (widget texts and labels store null as "").</summary>
    public static string kof(string value, string defaultValue) => value ?? defaultValue;

    public static char NormalizeChar(char value) => char.ToLowerInvariant(value);

    public static char NormalizeCase(char value) => char.ToLowerInvariant(value);

    public static string NormalizeCase(string value) => value?.ToLowerInvariant();

    /// <summary>Trimmed lower-case form of <paramref name="value"/> (cached until <see cref="ResetCache"/>).</summary>
    public static string Normalize(string value)
    {
        if (value == null)
            return null;
        lock (normalized)
        {
            string result;
            if (!normalized.TryGetValue(value, out result))
                normalized[value] = result = value.Trim().ToLowerInvariant();
            return result;
        }
    }

    /// <summary>Normalized form of <paramref name="value"/>, or <paramref name="defaultValue"/> when it is empty.</summary>
    public static string Normalize(string value, string defaultValue, bool blank) => IsMissing(value, blank) ? defaultValue : Normalize(value);

    public static string kod(string value, string defaultValue, bool blank) => Normalize(value, defaultValue, blank);

    public static void ResetCache()
    {
        lock (normalized)
            normalized.Clear();
    }

    public static string FirstToLower(string value) => string.IsNullOrEmpty(value) ? value : char.ToLowerInvariant(value[0]) + value.Substring(1);

    /// <summary>Joins the words of <paramref name="value"/> (split at spaces, '_' and '-') in camel case.</summary>
    public static string ToCamelCase(string value)
    {
        if (value == null)
            return null;
        var sb = new StringBuilder(value.Length);
        foreach (string word in value.Split(new[] { ' ', '_', '-' }, StringSplitOptions.RemoveEmptyEntries))
            sb.Append(sb.Length == 0 ? char.ToLowerInvariant(word[0]) : char.ToUpperInvariant(word[0])).Append(word, 1, word.Length - 1);
        return sb.ToString();
    }

    /// <summary>Replaces each character that cannot stand in an identifier with '_'.</summary>
    public static string FormatIdentifier(string value)
    {
        if (string.IsNullOrEmpty(value))
            return "_";
        var chars = value.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
            if (!(char.IsLetterOrDigit(chars[i]) || chars[i] == '_'))
                chars[i] = '_';
        return char.IsDigit(chars[0]) ? "_" + new string(chars) : new string(chars);
    }
    #endregion

    #region Editing
    /// <summary>Replaces every <paramref name="find"/> at or after <paramref name="start"/> with <paramref name="replacement"/>.</summary>
    public static string Replace(string value, string find, string replacement, int start)
    {
        if (value == null || string.IsNullOrEmpty(find) || start >= value.Length)
            return value;
        return value.Substring(0, start) + value.Substring(start).Replace(find, replacement ?? "", StringComparison.Ordinal);
    }

    public static string kod(string value, string find, string replacement, int start) => Replace(value, find, replacement, start);

    /// <summary>Smallest of two indices that is not negative, or -1.</summary>
    public static int MinIndex(int a, int b) => a < 0 ? b : b < 0 ? a : Math.Min(a, b);

    /// <summary>File name of <paramref name="path"/> without directory and extension, or <paramref name="defaultValue"/>.</summary>
    public static string GetBaseName(string path, string defaultValue)
    {
        if (string.IsNullOrEmpty(path))
            return defaultValue;
        int start = path.LastIndexOfAny(new[] { '/', '\\' }) + 1;
        int dot = path.LastIndexOf('.');
        string name = dot > start ? path.Substring(start, dot - start) : path.Substring(start);
        return name.Length == 0 ? defaultValue : name;
    }

    public static string[] SplitLines(string value) => value == null ? new string[0] : value.Replace("\r\n", "\n").Split('\n', '\r');
    #endregion

    #region Conversion
    public static string NewString(char[] chars, int offset, int count) => new string(chars, offset, count);

    public static string CreateFrom(char[] chars, int offset, int count) => new string(chars, offset, count);

    public static string FromChars(char[] chars, int offset, int count) => new string(chars, offset, count);

    public static string Substring(char[] chars, int offset, int count) => new string(chars, offset, count);

    /// <summary>Characters of <paramref name="value"/> from <paramref name="offset"/>; <paramref name="count"/> -1 takes the rest.</summary>
    public static char[] ToChars(string value, int offset, int count) => value.ToCharArray(offset, count < 0 ? value.Length - offset : count);

    public static string ToHex(byte value) => value.ToString("x2", CultureInfo.InvariantCulture);

    public static string ToHex(sbyte value) => ((byte)value).ToString("x2", CultureInfo.InvariantCulture);

    public static string ToHex(short value) => ((ushort)value).ToString("x4", CultureInfo.InvariantCulture);

    public static string ToHex(int value) => value.ToString("x8", CultureInfo.InvariantCulture);

    /// <summary>Invariant text of <paramref name="value"/>: fixed-point, scientific, both (general) or round-trip.</summary>
    public static string kod(double value, bool fixedPoint, bool scientific)
    {
        string format = fixedPoint ? (scientific ? "G17" : "0.0###############") : scientific ? "0.################E+0" : "R";
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    /// <summary>A new identifier, unique within this process.</summary>
    public static long NewUniqueId() => System.Threading.Interlocked.Increment(ref uniqueId) ^ (DateTime.UtcNow.Ticks << 8);
    #endregion
}
