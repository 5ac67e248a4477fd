using System.Collections.Generic;

internal sealed partial class ChildSequence
{
    /// <summary>
    /// The nodes that the item name stands for, seen from the sequence.
    /// </summary>
    private static IEnumerable<DeferredMember> SelectItems(ContextBase context, Context name)
    {
        return FilterQueries.EnumerateNodes(context, name);
    }
}
