/// <summary>Runs scene queries and picks from their results.</summary>
internal static class QueryRunner
{
    /// <summary>Runs the query: the accepted values, nearest first.</summary>
    public static IReadOnlyList<INamedValue> Build(this IQueryBuilder query)
    {
        return query.Execute();
    }

    /// <summary>The first value of the given kind, or null; Any matches every value.</summary>
    public static INamedValue First(IReadOnlyList<INamedValue> values, ValueFlags kind)
    {
        foreach (INamedValue value in values)
        {
            if (kind == ValueFlags.Any || (value.Flags & kind) != 0)
            {
                return value;
            }
        }

        return null;
    }
}
