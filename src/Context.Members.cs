using System;
using System.Text;

/// <summary>Context members of the translator model: parts, joins and containment of dotted names.</summary>
internal sealed partial class Context
{
    /// <summary>The number of dotted parts, as <see cref="Depth"/>.</summary>
    public int Count => Depth;

    public int SegmentCount => Depth;

    /// <summary>The dotted part at <paramref name="index"/>: in "::System.IO" part 1 is "IO".</summary>
    public string this[int index] => Parts()[index];

    /// <summary>True when the name starts at the global namespace ("::").</summary>
    private bool StartsGlobal => text.StartsWith(GlobalPrefix, StringComparison.Ordinal);

    /// <summary>
    /// True when this name is <paramref name="other"/> or lies inside it, part by part and with or
    /// without the global marker: "A.B.C" includes "A.B" and "A.B", but not "A.BC". Every name
    /// lies inside the root.
    /// </summary>
    public bool Includes(Context other)
    {
        if (other is null)
            return false;
        string[] parts = Parts(), prefix = other.Parts();
        if (prefix.Length > parts.Length)
            return false;
        for (int i = 0; i < prefix.Length; i++)
        {
            if (!string.Equals(parts[i], prefix[i], StringComparison.Ordinal))
                return false;
        }
        return true;
    }

    /// <summary>This name with one more part: "A.B" and "C" give "A.B.C"; the root gives the part alone.</summary>
    public Context Append(string part)
    {
        if (string.IsNullOrEmpty(part))
            return this;
        return new Context(IsRoot ? (StartsGlobal ? GlobalPrefix : "") + part : text + "." + part);
    }

    public Context Concat(Context other) => other is null ? this : Append(other.ToKey().text);

    /// <summary>The parts from <paramref name="start"/> on, <paramref name="count"/> of them; the global marker stays only with the first part.</summary>
    public Context SubName(int start, int count)
    {
        string prefix = start == 0 && StartsGlobal ? GlobalPrefix : "";
        return new Context(prefix + string.Join(".", Parts(), start, count));
    }

    /// <summary>The name as a global name: "A.B" gives "::A.B".</summary>
    public Context ToGlobal() => StartsGlobal ? this : new Context(GlobalPrefix + text);

    /// <summary>The name itself, so that joins such as <see cref="Append"/> read as names.</summary>
    public Context ToContext() => this;

    /// <summary>The name without white space, so "A . B&lt;int, T&gt;" and "A.B&lt;int,T&gt;" are one name.</summary>
    public Context Canonicalize()
    {
        var result = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (!char.IsWhiteSpace(c))
                result.Append(c);
        }
        return new Context(result.ToString());
    }
}
