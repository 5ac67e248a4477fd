using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>Stock equality and hash functions: by value (Default) or by identity.</summary>
internal static class Comparers<T>
{
    public static bool Default(T left, T right) => EqualityComparer<T>.Default.Equals(left, right);

    public static int Default(T value) => EqualityComparer<T>.Default.GetHashCode(value);

    public static bool Identity(T left, T right) => ReferenceEquals(left, right);

    public static int Identity(T value) => RuntimeHelpers.GetHashCode(value);

    public static bool ByReference(T left, T right) => ReferenceEquals(left, right);

    public static int ByReference(T value) => RuntimeHelpers.GetHashCode(value);

    public static bool IdentityHashCode(T left, T right) => ReferenceEquals(left, right);

    public static int IdentityHashCode(T value) => RuntimeHelpers.GetHashCode(value);
}
