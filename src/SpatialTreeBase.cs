/// <summary>
/// Hierarchical spatial tree that stores items in leaf lists, splits full leaves into children
/// and keeps items that span several children at the parent node.
/// </summary>
internal abstract class SpatialTreeBase<TItem, TBounds, TPoint, TSource, TAggregator, TMetric> : SpatialTreeStorage<TBounds, TPoint, TItem>
    where TItem : struct
    where TBounds : struct
    where TPoint : struct
    where TSource : class, IValueComparer<TItem, TBounds>
    where TAggregator : struct, IScalarArithmetic<TPoint, TBounds>
    where TMetric : struct, IValueEvaluator<TItem, TPoint>
{
    /// <summary>
    /// Default-constructed struct that supplies all bounds arithmetic: union, scaling to child
    /// regions, norm, center and growth.
    /// </summary>
    protected readonly TAggregator aggregator;
    protected readonly TMetric splitter;
    private readonly TBounds initialBounds;
    /// <summary>
    /// Reads and writes the root bounds in the serialized header.
    /// </summary>
    private readonly IDeserializer<TBounds> boundsSerializer;
    private readonly TSource source;

    /// <summary>
    /// IsValid runs first so the source can cache the item's geometry for the Compare calls below.
    /// The root then grows until the item lies fully inside it (Compare returns 1). Insertion
    /// starts at node 0 at depth 0, with the root's norm as its half size.
    /// </summary>
    public void Insert(TItem item)
    {
        if (!source.IsValid(item))
            return;

        while (source.Compare(item, RootBounds) != 1)
            GrowBounds();

        TPoint center = aggregator.ToSource(RootBounds);
        InsertIntoNode(0, 0, center, aggregator.Norm(RootBounds), item, false);
    }

    /// <summary>
    /// Does not touch any items. It only grows the root until aggregator.IsEqual reports it equal
    /// to bounds.
    /// </summary>
    public void Remove(TBounds bounds)
    {
        while (!aggregator.IsEqual(RootBounds, bounds))
            GrowBounds();
    }

    /// <summary>
    /// Header decoding: Serialize writes -1 first only when item flags exist. A negative first int
    /// therefore gives version 1 - (-1) = 2, followed by the node count and item count. A
    /// non-negative first int is itself the node count of a flagless stream. In that case it is
    /// dropped, the version becomes 1, and the node capacity starts at 1 and grows as ReadNode
    /// allocates.
    /// </summary>
    public void Deserialize(BinaryStream2 stream, IDeserializer<TItem> serializer)
    {
        int version = stream.ReadInt32();
        int nodeCount;
        if (version >= 0)
        {
            version = 1;
            nodeCount = version;
        }
        else
        {
            version = 1 - version;
            nodeCount = stream.ReadInt32();
        }
        int itemCount = stream.ReadInt32();

        // All node and item arrays are discarded so the capacity routines rebuild them from empty.
        // NodeCount and ItemCapacity must be zero before the Ensure calls.
        NodeItems = null;
        NodeStraddlers = null;
        NodeItemCounts = null;
        NodeChildren = null;
        NodeParents = null;
        NodeBounds = null;
        NodeCount = 0;
        EnsureNodeCapacity(nodeCount);

        Items = null;
        ItemNext = null;
        ItemCapacity = 0;
        ItemCount = 0;
        FirstFreeItem = -1;
        EnsureCapacity(itemCount);

        if (version >= 2)
            ItemFlags = new bool[itemCount];
        else
            ItemFlags = null;

        // Node 0 becomes the root again before its contents are read recursively.
        AllocateNode();
        RootBounds = boundsSerializer.Read(stream);
        ReadNode(0, stream, serializer);
    }

    /// <summary>
    /// Capacity is taken from the real length Grow returns. New slots are pushed onto the free list
    /// from the highest index down, so the lowest new slot ends up at the head. Growing from 0 to
    /// 4, for example, gives the list 0→1→2→3→previous head.
    /// </summary>
    public void EnsureCapacity(long capacity)
    {
        Items = ArrayUtil2<TItem>.Grow(Items, ItemCapacity, capacity);
        capacity = Items.Length;
        ItemNext = ArrayUtil2<int>.Resize(ItemNext, ItemCapacity, capacity);
        for (int i = (int)(capacity - 1L); i >= ItemCapacity; i--)
        {
            ItemNext[i] = FirstFreeItem;
            FirstFreeItem = i;
        }
        if (ItemFlags != null)
            ItemFlags = ArrayUtil2<bool>.Resize(ItemFlags, ItemCapacity, capacity);
        ItemCapacity = (int)capacity;
    }

    /// <summary>
    /// Writes the flag marker, node and item counts, root bounds, then the nodes depth-first. This
    /// is the format Deserialize expects.
    /// </summary>
    public void Serialize(BinaryStream2 stream, IDeserializer<TItem> serializer)
    {
        if (ItemFlags != null)
            stream.WriteInt32(-1);
        stream.WriteInt32(NodeCount);
        stream.WriteInt32(ItemCount);
        boundsSerializer.Write(stream, RootBounds);
        WriteNode(0, stream, serializer);
    }

    /// <summary>
    /// Node 0 is allocated here and stays the root for the life of the tree.
    /// </summary>
    protected SpatialTreeBase(int childShift, TBounds bounds, IDeserializer<TBounds> boundsSerializer, TSource source, TMetric splitter)
        : base(childShift, bounds)
    {
        this.boundsSerializer = boundsSerializer;
        this.source = source;
        this.splitter = splitter;
        aggregator = default(TAggregator);
        initialBounds = bounds;
        AllocateNode();
    }

    /// <summary>
    /// Grows the node arrays to at least max(5, NodeCount + 1) when full and returns the new index.
    /// EnsureNodeCapacity has already set that node's lists, parent and children to -1 and its
    /// bounds to the identity.
    /// </summary>
    protected int AllocateNode()
    {
        if (NodeCount == NodeCapacity)
            EnsureNodeCapacity(MathUtil.Max(5L, NodeCount + 1L));
        return NodeCount++;
    }

    /// <summary>
    /// A node's child slots start at node &lt;&lt; ChildShift. An empty parent or a -1 slot yields
    /// an empty Boundaries.
    /// </summary>
    protected internal sealed override Boundaries<TBounds> GetChild(Boundaries<TBounds> parent, int index)
    {
        if (parent.IsEmpty)
            return default(Boundaries<TBounds>);

        int child = NodeChildren[parent.Node << ChildShift | index];
        if (child < 0)
            return default(Boundaries<TBounds>);

        return new Boundaries<TBounds>(NodeBounds[child], child, parent.Context, GetNodeKind(child), this);
    }

    /// <summary>
    /// NodeItemCounts holds the number of items in a leaf's list, or -1 once the node has split. A
    /// duplicate in this node's straddler or item list aborts the insertion. A leaf with spare room
    /// takes the item at the head of its list and widens its bounds.
    /// </summary>
    private void InsertIntoNode(int depth, int node, TPoint center, double halfSize, TItem item, bool flag)
    {
        if (ContainsDuplicate(item, NodeStraddlers[node]) || ContainsDuplicate(item, NodeItems[node]))
            return;

        sbyte count = NodeItemCounts[node];
        int slot;
        if (count < MaxLeafItems && count >= 0)
        {
            slot = AllocateItem();
            Items[slot] = item;
            SetItemFlag(slot, flag);
            ItemNext[slot] = NodeItems[node];
            NodeItems[node] = slot;
            NodeItemCounts[node]++;
            NodeBounds[node] = aggregator.Add(NodeBounds[node], source.Convert(item));
            return;
        }

        // Split path: the node is marked inner and the half size halves for its children. The new
        // item goes down first, then every former leaf item is released and reinserted. Each
        // reinsert first calls IsValid on the moved item because sources such as
        // TriangleTreeSource cache per-item state for Compare. The final IsValid call restores the
        // state for the new item.
        NodeItemCounts[node] = -1;
        halfSize *= 0.5;
        depth++;
        InsertIntoChildren(depth, node, center, halfSize, item, flag);

        if ((slot = NodeItems[node]) >= 0)
        {
            NodeItems[node] = -1;
            while (slot >= 0)
            {
                TItem moved = Items[slot];
                bool movedFlag = GetItemFlag(slot);
                slot = ReleaseItem(slot);
                source.IsValid(moved);
                InsertIntoChildren(depth, node, center, halfSize, moved, movedFlag);
            }
            source.IsValid(item);
        }
    }

    /// <summary>
    /// Builds a bit mask of the children that should receive the item. A Compare result of 1 (fully
    /// inside child i) selects that child alone. A result of 2 clears the mask and keeps the item
    /// at this node. A result of 0 adds the child's bit, and a negative result skips it. If Compare
    /// returns 0 for children 0 and 2, for example, the mask is 0b101 and the item is stored in
    /// both.
    /// </summary>
    private void InsertIntoChildren(int depth, int node, TPoint center, double halfSize, TItem item, bool flag)
    {
        int mask = 0;
        // Past depth 32 the mask stays 0, so the item is kept at this node instead of subdividing
        // further.
        if (depth < 32)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                TBounds childBounds = aggregator.Scale(center, halfSize, i);
                int relation;
                if ((relation = source.Compare(item, childBounds)) >= 0)
                {
                    if (relation == 1)
                    {
                        mask = 1 << i;
                        break;
                    }
                    if (relation == 2)
                    {
                        mask = 0;
                        break;
                    }
                    mask |= 1 << i;
                }
            }
        }

        // The item is kept as a straddler at this node. Straddlers are not counted in
        // NodeItemCounts.
        if (mask == 0)
        {
            int slot = AllocateItem();
            Items[slot] = item;
            SetItemFlag(slot, flag);
            ItemNext[slot] = NodeStraddlers[node];
            NodeStraddlers[node] = slot;
            NodeBounds[node] = aggregator.Add(NodeBounds[node], source.Convert(item));
            return;
        }

        // Children are created on first use with their parent link set. The parent's bounds are
        // widened by each child's bounds after insertion.
        for (int i = 0; i < ChildCount; i++)
        {
            if ((mask & 1 << i) != 0)
            {
                int child;
                if ((child = NodeChildren[node << ChildShift | i]) < 0)
                {
                    child = AllocateNode();
                    NodeParents[NodeChildren[node << ChildShift | i] = child] = node;
                }
                TBounds childBounds = aggregator.Scale(center, halfSize, i);
                InsertIntoNode(depth, child, aggregator.ToSource(childBounds), halfSize, item, flag);
                NodeBounds[node] = aggregator.Add(NodeBounds[node], NodeBounds[child]);
            }
        }
    }

    /// <summary>
    /// The grown root is whatever aggregator.Negate returns for the current root. If its norm is
    /// not finite, the problem is reported and the root stays unchanged.
    /// </summary>
    private void GrowBounds()
    {
        TBounds grown = aggregator.Negate(RootBounds);
        if (!MathUtil.IsFinite(aggregator.Norm(grown)))
        {
            TinmanException.Report("SpatialTree.BoundsGrow", "Bounds cannot grow any more; is BoundsIntersect() implemented correctly?");
            return;
        }

        RootBounds = grown;
        // Each inner child of the root is pushed one level down under a new inner node. The new
        // node copies the child's bounds and takes its slot in the root. The old child moves into
        // the new node's slot ChildCount - 1 - i: with four children, the child at slot 1 lands in
        // slot 2. Leaf children stay directly under the root.
        for (int i = 0; i < ChildCount; i++)
        {
            int child = NodeChildren[i];
            if (child >= 0 && NodeItemCounts[child] < 0)
            {
                int node = AllocateNode();
                NodeItemCounts[node] = -1;
                NodeBounds[node] = NodeBounds[child];
                NodeParents[NodeChildren[i] = node] = 0;
                NodeParents[NodeChildren[node << ChildShift | ChildCount - 1 - i] = child] = node;
            }
        }
    }

    /// <summary>
    /// Walks one item list. IsLess true means the item is already present. IsGreater true marks the
    /// stored item's flag and also counts as present.
    /// </summary>
    private bool ContainsDuplicate(TItem item, int head)
    {
        while (head >= 0)
        {
            TItem other = Items[head];
            if (source.IsLess(item, other))
                return true;
            if (source.IsGreater(item, other))
            {
                SetItemFlag(head, true);
                return true;
            }
            head = ItemNext[head];
        }
        return false;
    }

    /// <summary>
    /// When the free list is empty, capacity grows to at least max(MaxLeafItems, ItemCapacity + 1).
    /// The popped slot is detached and ItemCount increases.
    /// </summary>
    private int AllocateItem()
    {
        if (FirstFreeItem < 0)
            EnsureCapacity(MathUtil.Max((long)MaxLeafItems, ItemCapacity + 1L));

        int slot;
        FirstFreeItem = ItemNext[slot = FirstFreeItem];
        ItemNext[slot] = -1;
        ItemCount++;
        return slot;
    }

    /// <summary>
    /// Clears the slot and pushes it onto the free list. It returns the slot's old successor so a
    /// caller can keep walking a list while releasing its entries.
    /// </summary>
    private int ReleaseItem(int slot)
    {
        Items[slot] = default(TItem);
        int next = ItemNext[slot];
        ItemNext[slot] = FirstFreeItem;
        FirstFreeItem = slot;
        ItemCount--;
        return next;
    }

    /// <summary>
    /// The node header byte is the leaf count, which is -1 for an inner node, when there are no
    /// straddlers. Otherwise the header is -3 - count: header -2 decodes to count -1, and -6
    /// decodes to 3. A variable-length straddler count and the straddlers follow. Each list is
    /// rebuilt by appending at its tail, so stream order is kept. Each item is followed by a flag
    /// byte when flags exist.
    /// </summary>
    private void ReadNode(int node, BinaryStream2 stream, IDeserializer<TItem> serializer)
    {
        int count = stream.ReadSByte();
        int slot, last;

        if (count < -1)
        {
            count = -3 - count;
            int remaining = (int)ArrayUtil.ReadVarLong(stream);
            NodeStraddlers[node] = slot = AllocateItem();
            last = slot;
            Items[last] = serializer.Read(stream);
            NodeBounds[node] = aggregator.Add(NodeBounds[node], source.Convert(Items[last]));
            if (ItemFlags != null)
                ItemFlags[last] = stream.ReadBoolean();

            // The first straddler is read before the loop, so a straddler block holds at least one
            // item. WriteNode only emits the block for a non-empty list.
            while (--remaining > 0)
            {
                int next = AllocateItem();
                Items[next] = serializer.Read(stream);
                NodeBounds[node] = aggregator.Add(NodeBounds[node], source.Convert(Items[next]));
                if (ItemFlags != null)
                    ItemFlags[next] = stream.ReadBoolean();
                ItemNext[last] = next;
                last = next;
            }
        }

        NodeItemCounts[node] = (sbyte)count;
        if (count > 0)
        {
            NodeItems[node] = slot = AllocateItem();
            last = slot;
            Items[last] = serializer.Read(stream);
            NodeBounds[node] = aggregator.Add(NodeBounds[node], source.Convert(Items[last]));
            if (ItemFlags != null)
                ItemFlags[last] = stream.ReadBoolean();

            while (--count > 0)
            {
                int next = AllocateItem();
                Items[next] = serializer.Read(stream);
                NodeBounds[node] = aggregator.Add(NodeBounds[node], source.Convert(Items[next]));
                if (ItemFlags != null)
                    ItemFlags[next] = stream.ReadBoolean();
                ItemNext[last] = next;
                last = next;
            }
        }

        // Each set bit i of the mask byte means child i follows, read depth-first. The node's
        // bounds are widened by each child's bounds once that child is complete.
        int mask = stream.ReadSByte();
        for (int i = 0; i < ChildCount; i++)
        {
            if ((mask & 1 << i) != 0)
            {
                int child = AllocateNode();
                NodeParents[NodeChildren[node << ChildShift | i] = child] = node;
                ReadNode(child, stream, serializer);
                NodeBounds[node] = aggregator.Add(NodeBounds[node], NodeBounds[child]);
            }
        }
    }

    /// <summary>
    /// NodeItems sets the new capacity, and the other per-node arrays follow it. NodeChildren holds
    /// ChildCount slots per node. Only nodes from NodeCount up are initialized to empty lists, no
    /// parent, identity bounds and no children.
    /// </summary>
    private void EnsureNodeCapacity(long capacity)
    {
        NodeItems = ArrayUtil2<int>.Grow(NodeItems, NodeCount, capacity);
        NodeCapacity = NodeItems.Length;
        NodeStraddlers = ArrayUtil2<int>.Resize(NodeStraddlers, NodeCount, NodeCapacity);
        NodeItemCounts = ArrayUtil2<sbyte>.Resize(NodeItemCounts, NodeCount, NodeCapacity);
        NodeParents = ArrayUtil2<int>.Resize(NodeParents, NodeCount, NodeCapacity);
        NodeBounds = ArrayUtil2<TBounds>.Resize(NodeBounds, NodeCount, NodeCapacity);
        NodeChildren = ArrayUtil2<int>.Resize(NodeChildren, NodeCount * ChildCount, (long)NodeCapacity * ChildCount);

        for (int node = NodeCount; node < NodeCapacity; node++)
        {
            NodeItems[node] = -1;
            NodeStraddlers[node] = -1;
            NodeParents[node] = -1;
            NodeBounds[node] = aggregator.Identity;
            int childBase = node << ChildShift;
            for (int i = 0; i < ChildCount; i++)
                NodeChildren[childBase | i] = -1;
        }
    }

    /// <summary>
    /// Mirror of ReadNode. It writes the header byte (encoded as -3 - count when straddlers exist,
    /// followed by their count and items), the leaf items, a child-presence mask and then each
    /// present child recursively.
    /// </summary>
    private void WriteNode(int node, BinaryStream2 stream, IDeserializer<TItem> serializer)
    {
        int count = NodeItemCounts[node];
        int slot = NodeStraddlers[node];
        if (slot >= 0)
        {
            stream.WriteSByte((sbyte)(-3 - count));
            ArrayUtil.WriteVarLong(stream, GetStraddlerCount(node));
            do
            {
                serializer.Write(stream, Items[slot]);
                if (ItemFlags != null)
                    stream.WriteBoolean(ItemFlags[slot]);
                slot = ItemNext[slot];
            } while (slot >= 0);
        }
        else
        {
            stream.WriteSByte((sbyte)count);
        }

        int item = NodeItems[node];
        while (item >= 0)
        {
            serializer.Write(stream, Items[item]);
            if (ItemFlags != null)
                stream.WriteBoolean(ItemFlags[item]);
            item = ItemNext[item];
        }

        int childBase = node << ChildShift;
        int mask = 0;
        for (int i = 0; i < ChildCount; i++)
        {
            if (NodeChildren[childBase | i] >= 0)
                mask |= 1 << i;
        }
        stream.WriteSByte((sbyte)mask);

        for (int i = 0; i < ChildCount; i++)
        {
            int child;
            if ((child = NodeChildren[childBase | i]) >= 0)
                WriteNode(child, stream, serializer);
        }
    }
}
