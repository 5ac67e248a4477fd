using System;

/// <summary>
/// Context members the generators use to spell dotted names as folders, guards and qualified names.
/// </summary>
internal sealed partial class Context
{
    /// <summary>
    /// True when the name starts at the global namespace ("::").
    /// </summary>
    public bool IsGlobal => text.StartsWith(GlobalPrefix, StringComparison.Ordinal);

    /// <summary>
    /// The number of dotted parts.
    /// </summary>
    public int Length => Depth;

    /// <summary>
    /// The last part alone: "::System.IO.File" gives "File".
    /// </summary>
    public Context LastPart
    {
        get
        {
            string[] parts = Parts();
            return new Context(parts.Length == 0 ? "" : parts[parts.Length - 1]);
        }
    }

    /// <summary>
    /// The name without its last part, as <see cref="Qualifier"/>.
    /// </summary>
    public Context Tail() => Qualifier;

    /// <summary>
    /// The parts from <paramref name="start"/> on, <paramref name="count"/> of them or, with a
    /// negative count, all the rest; without the global marker.
    /// </summary>
    public Context Slice(int start, int count)
    {
        string[] parts = Parts();
        return new Context(string.Join(".", parts, start, count < 0 ? parts.Length - start : count));
    }

    /// <summary>
    /// This name with the given part appended: the qualifier of a name and a new last part.
    /// </summary>
    public Context Slice(string part) => Append(part);

    /// <summary>
    /// True when the name lies inside <paramref name="prefix"/>, part by part.
    /// </summary>
    public bool BeginsWith(Context prefix) => Includes(prefix);

    /// <summary>
    /// The name without its global marker: "::A.B" gives "A.B".
    /// </summary>
    public Context Simplify() => ToKey();

    /// <summary>
    /// The full dotted name without the global marker, as packages and folders spell it.
    /// </summary>
    public Context GetFullName() => ToKey();

    /// <summary>
    /// The name in the form generated code compares and spells: without its global marker.
    /// </summary>
    public Context Normalize() => ToKey();

    /// <summary>
    /// The parts as a name without the global marker; <see cref="JoinWith"/> joins them.
    /// </summary>
    public Context GetSegments() => ToKey();

    /// <summary>
    /// The parts joined by a separator: "::A.B" and "::" give "A::B".
    /// </summary>
    public string JoinWith(string separator) => string.Join(separator, Parts());

    public string Join(string separator) => JoinWith(separator);

    /// <summary>
    /// True when the text of the name starts with <paramref name="prefix"/>, global marker included.
    /// </summary>
    public bool StartsWith(string prefix) => text.StartsWith(prefix, StringComparison.Ordinal);

    /// <summary>
    /// Orders names by their text, ordinally.
    /// </summary>
    public int CompareTo(Context other) => other is null ? 1 : string.CompareOrdinal(text, other.text);
}
