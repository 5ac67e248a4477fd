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
