/*
 * Lookup helpers that turn a key, a lookup result or a name into matching declarations, plus an
 * extension that returns a sequence's sole element or null.
 */
using System.Collections.Generic;

internal static partial class FilterQueries
{
    public static IEnumerable<ParameterDeclaration> EnumerateByKey(ContextBase context, Context key)
    {
        // Converts the key with ToString and delegates to EnumerateByName.
        return EnumerateByName(context, key.ToString());
    }

    [CanBeNull]
    public static T SingleOrNull<T>([Export] this IEnumerable<T> source) where T : class
    {
        using (IEnumerator<T> enumerator = source.GetEnumerator())
        {
            if (!enumerator.MoveNext())
                return null;
            T first = enumerator.Current;
            if (enumerator.MoveNext())
                return null;
            return first;
        }
    }

    /// <summary>
    /// Yields nothing for a null result or for a result with no declaration, and otherwise yields
    /// exactly one declaration.
    /// </summary>
    public static IEnumerable<DeclarationBase> EnumerateItems(ContextBase context, LookupResult items)
    {
        if (items == null)
            yield break;
        DeclarationBase declaration = items.Declaration;
        if (declaration != null)
            yield return declaration;
    }

    /// <summary>
    /// Returns the target only when the reference is set, its Name is set and equals name by
    /// ordinal string equality; if any of these fails, the result is null.
    /// </summary>
    private static ParameterDeclaration MatchParameter(string name, ReferenceNode.ObjectReference<ParameterDeclaration> reference)
    {
        if (reference.IsDefault)
            return null;
        if (reference.Target.Name.IsDefault)
            return null;
        if (name != reference.Target.Name.Target)
            return null;
        return reference.Target;
    }

    /// <summary>
    /// Scans the documentation's children in order and returns the Second target of the first
    /// PairNode3 whose parameter matches name; other statement types are skipped.
    /// </summary>
    private static ParameterDeclaration FindParameter(string name, ExceptionDocumentation documentation)
    {
        foreach (Statement2 statement in documentation.Children)
        {
            PairNode3 pair = statement as PairNode3;
            if (pair != null && MatchParameter(name, pair.Second) != null)
                return pair.Second.Target;
        }
        return null;
    }
}
