/*
 * Represents a dotted name as an array of MethodName parts plus a global:: flag, where a null
 * array marks an unknown name and is also the state of Empty. Qualifier, AppendPart, AppendName,
 * WithGlobal and WithoutGlobal return new values and leave this one unchanged, and any unknown
 * input yields Empty. Parse and the syntax constructor build parts from grammar output, turning a
 * GLOBAL qualifier into the flag. Equals compares both the flag and the parts, while CompareTo and
 * StartsWith work on the parts.
 */
using System;

[SecondMarker]
[Flag]
[Inline]
internal struct QualifiedName : IEquatable<QualifiedName>, IComparable<QualifiedName>
{
    /// <summary>
    /// The default struct value, so its parts array is null and IsUnknown is true; ToString on it
    /// gives "?".
    /// </summary>
    public static readonly QualifiedName Empty;

    private readonly bool      global;

    private readonly MethodName[] parts;      // null = unresolved

    /// <summary>
    /// Reports 1 for an unknown name, so GetPart(0) and LastPart still work and return
    /// MethodName.Empty.
    /// </summary>
    public int          PartCount => parts != null ? parts.Length : 1;

    public bool         IsGlobal => global;

    public bool         IsUnknown => parts == null;

    public MethodName LastPart => GetPart(PartCount - 1);

    public QualifiedName Qualifier
    {
        get {
            // Names of one part and unknown names both yield Empty; otherwise "A.B.C" yields "A.B"
            // with the same global flag.
            if (PartCount <= 1)
                return Empty;
            var arr = new MethodName[PartCount - 1];
            Array.Copy(parts, 0, arr, 0, arr.Length);
            return new QualifiedName(global, arr);
        }
    }

    // ~ ~ ~ Construction & Conversion

    [Factory]
    public static QualifiedName Parse(string qname)
    {
        var source = TokenReader.FromString(qname);
        // Parses the text with the grammar's "name" rule and converts the tree through the syntax
        // constructor below.
        var syntax = ParserExtensions.ParseToTree(CodeUnit.Grammar.GetInstance().GetRule("name"), source);
        return new QualifiedName(source, syntax);
    }

    // ~ ~ ~ Path Operations

    [HotPath]
    public QualifiedName AppendPart(MethodName id)
    {
        // Empty is returned when either side is unknown or null; otherwise a new array is built,
        // e.g. "A.B" plus "C" gives "A.B.C".
        if (parts is null || id.IsNull)
            return Empty;
        var arr = new MethodName[parts.Length + 1];
        Array.Copy(parts, 0, arr, 0, parts.Length);
        arr[parts.Length] = id;
        return new QualifiedName(global, arr);
    }

    [HotPath]
    public QualifiedName AppendName(QualifiedName path)
    {
        // The result keeps this value's global flag; the flag of path plays no part.
        if (parts is null || path.IsUnknown)
            return Empty;
        var arr = new MethodName[parts.Length + path.parts.Length];
        Array.Copy(parts, 0, arr, 0, parts.Length);
        Array.Copy(path.parts, 0, arr, parts.Length, path.parts.Length);
        return new QualifiedName(global, arr);
    }

    // ~ ~ ~ Comparing & Converting

    public int CompareTo(QualifiedName other)
    {
        // Parts are compared in order, and on a shared prefix the shorter name sorts first: "A.B"
        // comes before "A.B.C". The global flag is not consulted.
        for (int i = 0, e = Math.Min(PartCount, other.PartCount); i < e; ++i) {
            int  c;
            if ((c = GetPart(i).CompareTo(other.GetPart(i))) != 0)
                return c;
        }
        if (PartCount < other.PartCount)
            return -1;
        if (PartCount > other.PartCount)
            return 1;
        return 0;
    }

    public bool Equals(QualifiedName other)
        => global == other.global && DefaultEquality<MethodName>.ArrayEquals(parts, other.parts);

    [HotPath]
    public MethodName GetPart(int i) => parts != null ? parts[i] : MethodName.Empty;

    [HotPath]
    public bool StartsWith(QualifiedName path)
    {
        // A prefix that is unknown or global never matches; otherwise each part of path must equal
        // the part at the same index, so "A.B.C" starts with "A.B" but not the reverse.
        if (IsUnknown || path.IsUnknown || path.IsGlobal)
            return false;
        if (path.PartCount > PartCount)
            return false;
        for (int i = 0; i < path.parts.Length; ++i) {
            if (!path.parts[i].Equals(parts[i]))
                return false;
        }
        return true;
    }

    /// <summary>
    /// The new value shares this parts array instead of copying it.
    /// </summary>
    [HotPath]
    public QualifiedName WithGlobal() => new QualifiedName(true, parts);

    [HotPath]
    public QualifiedName WithoutGlobal() => new QualifiedName(false, parts);

    public override string ToString()
    {
        if (parts is null)
            return "?";
        var sb = new CharArrayBuilder(32);
        if (global)
            sb.Append("global::");
        for (int i = 0; i < parts.Length; ++i) {
            if (i > 0)
                sb.Append('.', 1);
            sb.Append(parts[i].ToString());
        }
        return sb.ToString();
    }

    internal QualifiedName(string key)
    {
        global    = false;
        parts     = new MethodName[1];
        parts[0]  = new MethodName(key);
    }

    internal QualifiedName(bool global, string qualifier, string name)
    {
        this.global = global;
        parts     = new MethodName[2];
        parts[0]  = new MethodName(qualifier);
        parts[1]  = new MethodName(name);
    }

    internal QualifiedName(bool global, MethodName[] parts)
    {
        this.global = global;
        this.parts  = parts;
    }

    internal QualifiedName(SourceText source, NameSyntax nameSyntax)
    {
        // A syntax with no parts becomes a single part holding its whole text.
        if (nameSyntax.PartCount == 0) {
            global  = false;
            parts   = new MethodName[1];
            parts[0] = new MethodName(nameSyntax.GetText(source));
        }
        else {
            var prefixSyntax = nameSyntax.Qualifier;
            // The check is exact and case-sensitive; when it matches, syntax part 0 is skipped, so
            // three syntax parts give a two-part global name.
            global = prefixSyntax.Text == "GLOBAL";
            var first = global ? 1 : 0;
            parts  = new MethodName[nameSyntax.PartCount - first];
            for (int i = 0; i < parts.Length; ++i)
                parts[i] = new MethodName(nameSyntax.GetPart(i + first).GetText(source));
        }
    }

    /// <summary>
    /// Appends "Attribute" to the last part and keeps the others, e.g. "A.Obsolete" becomes
    /// "A.ObsoleteAttribute"; it needs a known name with at least one part.
    /// </summary>
    internal QualifiedName ToAttributeName()
    {
        var arr = parts;
        var cnt = arr.Length;
        var res = new MethodName[cnt];
        Array.Copy(arr, 0, res, 0, cnt - 1);
        res[cnt - 1] = new MethodName(TextBuilder.Concat(arr[cnt - 1].DisplayText, "Attribute"));
        return new QualifiedName(global, res);
    }
}
