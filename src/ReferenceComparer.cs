/*
 * Compares by reference identity and identity hash, ignoring overridden Equals and GetHashCode.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal sealed class ReferenceComparer<T> : IEqualityComparer<T> where T : class
{
    public bool Equals(T x, T y) => x == y;

    public int GetHashCode(T obj) => RuntimeHelpers.GetHashCode(obj);
}
