using System;

/// <summary>
/// A dotted name of the code model, such as "::System.IDisposable"; a leading "::" marks a name
/// that starts at the global namespace. Names compare by their text.
/// </summary>
internal sealed partial class Context : IEquatable<Context>
{
    private const string GlobalPrefix = "::";

    private readonly string text;

    private Context(string text)
    {
        this.text = text;
    }

    public static implicit operator Context(string text)
    {
        return text == null ? null : new Context(text);
    }

    public static explicit operator string(Context name)
    {
        return name?.text;
    }

    public static bool operator ==(Context left, Context right)
    {
        return ReferenceEquals(left, right) || (left is object && left.Equals(right));
    }

    public static bool operator !=(Context left, Context right)
    {
        return !(left == right);
    }

    /// <summary>
    /// The global name of type <typeparamref name="T"/>: nested types are joined with dots and a
    /// generic type loses its arity suffix. For example, OfType&lt;int&gt;() is "::System.Int32".
    /// </summary>
    public static Context OfType<T>()
    {
        string name = typeof(T).IsGenericType ? typeof(T).GetGenericTypeDefinition().FullName : typeof(T).FullName;
        int arity = name.IndexOf('`');
        if (arity >= 0)
            name = name.Substring(0, arity);
        return new Context(GlobalPrefix + name.Replace('+', '.'));
    }

    /// <summary>
    /// The global name of member <paramref name="member"/> of type <typeparamref name="T"/>; the
    /// type's own name when no member is given.
    /// </summary>
    public static Context OfMember<T>(string member = null)
    {
        Context type = OfType<T>();
        return member == null ? type : new Context(type.text + "." + member);
    }

    /// <summary>
    /// True for the empty name, which stands for the global namespace itself.
    /// </summary>
    public bool IsRoot => Depth == 0;

    /// <summary>
    /// The number of dotted parts: "::System.IO" has 2.
    /// </summary>
    public int Depth => Parts().Length;

    /// <summary>
    /// The name without its last part, keeping the global marker: "::System.IO.File" gives
    /// "::System.IO"; a one-part name gives the root.
    /// </summary>
    public Context Qualifier
    {
        get
        {
            string[] parts = Parts();
            string prefix = text.StartsWith(GlobalPrefix, StringComparison.Ordinal) ? GlobalPrefix : "";
            return new Context(prefix + string.Join(".", parts, 0, Math.Max(0, parts.Length - 1)));
        }
    }

    /// <summary>
    /// The dotted parts after the global marker; dots inside type arguments ("&lt;...&gt;") do
    /// not split.
    /// </summary>
    private string[] Parts()
    {
        string name = ToKey().text;
        if (name.Length == 0)
            return Array.Empty<string>();
        var parts = new System.Collections.Generic.List<string>();
        int nesting = 0, start = 0;
        for (int i = 0; i < name.Length; i++)
        {
            char c = name[i];
            if (c == '<')
                nesting++;
            else if (c == '>')
                nesting--;
            else if (c == '.' && nesting == 0)
            {
                parts.Add(name.Substring(start, i - start));
                start = i + 1;
            }
        }

        parts.Add(name.Substring(start));
        return parts.ToArray();
    }

    /// <summary>
    /// The name without its global marker, so that "::A.B" and "A.B" give the same key.
    /// </summary>
    public Context ToKey()
    {
        return text.StartsWith(GlobalPrefix, StringComparison.Ordinal) ? new Context(text.Substring(GlobalPrefix.Length)) : this;
    }

    /// <summary>
    /// True when both names denote the same thing, with or without the global marker.
    /// </summary>
    public bool Matches(Context other)
    {
        return other is object && ToKey().Equals(other.ToKey());
    }

    public bool Equals(Context other)
    {
        return other is object && string.Equals(text, other.text, StringComparison.Ordinal);
    }

    public override bool Equals(object other)
    {
        return Equals(other as Context);
    }

    public override int GetHashCode()
    {
        return StringComparer.Ordinal.GetHashCode(text);
    }

    public override string ToString()
    {
        return text;
    }
}
