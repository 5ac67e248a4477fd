/// <summary>
/// Walks two spatial trees side by side and combines the items of overlapping nodes.
/// </summary>
[Tag]
[Flag]
[Inline]
internal struct TreeIntersectionWalker<TFirstTree, TSecondTree, TFirstItem, TSecondItem, TBounds, TPoint, TProcessor, TMapper, TEquivalence, TContext, TResult>
    where TFirstTree : SpatialTreeStorage<TBounds, TPoint, TFirstItem>
    where TSecondTree : SpatialTreeStorage<TBounds, TPoint, TSecondItem>
    where TFirstItem : struct
    where TSecondItem : struct
    where TBounds : struct
    where TPoint : struct
    where TProcessor : struct, IBlockProcessor<TBounds, TPoint, TContext, TResult>
    where TMapper : struct, ITernaryMapper<TContext, TResult, TFirstItem, TSecondItem>
    where TEquivalence : struct, IEquivalence<TResult>
    where TContext : struct
    where TResult : struct
{
    private readonly IPathCommands commands;
    private readonly TFirstTree first;
    private readonly TResult finalValue;
    private readonly TSecondTree second;
    private readonly TResult limitValue;
    private readonly TProcessor processor;
    private readonly TMapper mapper;
    private readonly TEquivalence equivalence;
    private readonly TContext context;

    public TreeIntersectionWalker(TFirstTree first, TSecondTree second, TMapper mapper, TContext context, TResult finalValue, TResult limitValue, IPathCommands commands)
    {
        this.first = first;
        this.second = second;
        this.mapper = mapper;
        this.context = context;
        this.finalValue = finalValue;
        this.limitValue = limitValue;
        this.commands = commands;
        processor = default(TProcessor);
        equivalence = default(TEquivalence);
    }

    /// <summary>
    /// Recursively pairs a node of the first tree with a node of the second. Processor results
    /// below zero end the whole walk with finalValue, and zero prunes the pair. Any result
    /// equivalent to finalValue stops the walk at once. A node counts as a leaf here when its item
    /// list is non-empty.
    /// </summary>
    public TResult Intersect(TResult result, int firstNode = 0, int secondNode = 0)
    {
        TBounds firstBounds = first.NodeBounds[firstNode];
        TBounds secondBounds = second.NodeBounds[secondNode];

        int relation = processor.ProcessRange(firstBounds, secondBounds, context, finalValue, result, limitValue);
        if (relation < 0)
            return finalValue;
        if (relation == 0)
            return result;

        int firstItems, secondItems;
        bool firstIsLeaf = (firstItems = first.NodeItems[firstNode]) >= 0;
        bool secondIsLeaf = (secondItems = second.NodeItems[secondNode]) >= 0;

        // When exactly one side is a leaf, the processor gets a second chance to prune. The flag
        // tells it which tree's node is the inner one.
        if (firstIsLeaf && !secondIsLeaf)
        {
            int check = processor.ProcessWithContext(false, secondBounds, first, firstNode, context, finalValue, result, limitValue);
            if (check < 0)
                return finalValue;
            if (check == 0)
                return result;
        }

        if (!firstIsLeaf && secondIsLeaf)
        {
            int check = processor.ProcessWithContext(true, firstBounds, second, secondNode, context, finalValue, result, limitValue);
            if (check < 0)
                return finalValue;
            if (check == 0)
                return result;
        }

        if (commands != null)
            commands.SetSize(1, 0);

        TResult current = result;
        int firstStraddlers = first.NodeStraddlers[firstNode];
        int secondStraddlers = second.NodeStraddlers[secondNode];

        // Straddlers are paired both with the other node's straddlers and with the straddlers
        // stored at the other node's ancestors. Items held higher in either tree therefore meet
        // items at this level.
        if (firstStraddlers >= 0 && secondStraddlers >= 0)
        {
            current = IntersectItems(firstStraddlers, secondStraddlers, current);
            if (equivalence.AreEquivalent(finalValue, current))
                return finalValue;
        }
        if (firstStraddlers >= 0)
        {
            current = IntersectSecondAncestors(firstStraddlers, secondNode, current);
            if (equivalence.AreEquivalent(finalValue, current))
                return finalValue;
        }
        if (secondStraddlers >= 0)
        {
            current = IntersectFirstAncestors(firstNode, secondStraddlers, current);
            if (equivalence.AreEquivalent(finalValue, current))
                return finalValue;
        }

        // Descends the first tree when it is inner and the second is a leaf or relation is 1.
        // Otherwise it descends the second tree when that tree is inner and the first is a leaf or
        // relation is 2.
        if (!firstIsLeaf && (secondIsLeaf || relation == 1))
        {
            int childCount;
            int childBase = firstNode * (childCount = first.ChildCount);
            // ProcessBlock returns a visiting order packed as 3-bit child indices, and the i-th
            // visited child is (order >> 3i) & 7. For example, order 129 visits children 1, 0, 2.
            int order = processor.ProcessBlock(firstNode, first.NodeChildren, first.NodeBounds, secondBounds, context, true);
            for (int i = 0; i < childCount; i++)
            {
                int child;
                if ((child = first.NodeChildren[childBase | (order >> i * 3 & 7)]) >= 0)
                {
                    current = Intersect(current, child, secondNode);
                    if (equivalence.AreEquivalent(finalValue, current))
                        return finalValue;
                }
            }
        }
        else if (!secondIsLeaf && (firstIsLeaf || relation == 2))
        {
            int childCount;
            int childBase = secondNode * (childCount = second.ChildCount);
            int order = processor.ProcessBlock(secondNode, second.NodeChildren, second.NodeBounds, firstBounds, context, false);
            for (int i = 0; i < childCount; i++)
            {
                int child;
                if ((child = second.NodeChildren[childBase | (order >> i * 3 & 7)]) >= 0)
                {
                    current = Intersect(current, firstNode, child);
                    if (equivalence.AreEquivalent(finalValue, current))
                        return finalValue;
                }
            }
        }

        // Only a pair of leaves goes on to compare items. Each leaf's items also meet the
        // straddlers above the other leaf.
        if (!firstIsLeaf || !secondIsLeaf)
            return current;

        current = IntersectItems(firstItems, secondItems, current);
        if (equivalence.AreEquivalent(finalValue, current))
            return finalValue;

        current = IntersectSecondAncestors(firstItems, secondNode, current);
        if (equivalence.AreEquivalent(finalValue, current))
            return finalValue;

        current = IntersectFirstAncestors(firstNode, secondItems, current);
        if (equivalence.AreEquivalent(finalValue, current))
            return finalValue;

        return current;
    }

    /// <summary>
    /// Nested loop over two non-empty item lists. Both heads must be valid slots because the loops
    /// are do-while. Each pair goes to mapper.Map with the best result so far. best is replaced
    /// only when the candidate is equivalent to it. The number of pairs tried is reported to
    /// commands when present.
    /// </summary>
    [HotPath]
    private TResult IntersectItems(int firstHead, int secondHead, TResult result)
    {
        TResult best = result;
        int firstItem = firstHead;
        int visited = 0;
        do
        {
            int secondItem = secondHead;
            do
            {
                visited++;
                TResult candidate = mapper.Map(first.Items[firstItem], second.Items[secondItem], context, finalValue, best);
                if (equivalence.AreEquivalent(finalValue, candidate))
                    return finalValue;
                if (equivalence.AreEquivalent(best, candidate))
                    best = candidate;
                secondItem = second.ItemNext[secondItem];
            } while (secondItem >= 0);
            firstItem = first.ItemNext[firstItem];
        } while (firstItem >= 0);

        if (commands != null)
            commands.SetSize(0, visited);

        return best;
    }

    /// <summary>
    /// Starts at the node's parent and climbs to the root. It pairs each ancestor's straddlers of
    /// the first tree with the given second-tree list.
    /// </summary>
    private TResult IntersectFirstAncestors(int firstNode, int secondItems, TResult result)
    {
        TResult current = result;
        while ((firstNode = first.NodeParents[firstNode]) >= 0)
        {
            int straddlers;
            if ((straddlers = first.NodeStraddlers[firstNode]) >= 0)
            {
                current = IntersectItems(straddlers, secondItems, current);
                if (equivalence.AreEquivalent(finalValue, current))
                    return finalValue;
            }
        }
        return current;
    }

    /// <summary>
    /// Same climb on the second tree, pairing its ancestors' straddlers with the given first-tree
    /// list.
    /// </summary>
    private TResult IntersectSecondAncestors(int firstItems, int secondNode, TResult result)
    {
        TResult current = result;
        while ((secondNode = second.NodeParents[secondNode]) >= 0)
        {
            int straddlers;
            if ((straddlers = second.NodeStraddlers[secondNode]) >= 0)
            {
                current = IntersectItems(firstItems, straddlers, current);
                if (equivalence.AreEquivalent(finalValue, current))
                    return finalValue;
            }
        }
        return current;
    }
}
