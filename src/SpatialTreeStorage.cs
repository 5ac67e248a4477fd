/// <summary>
/// Array storage of a spatial tree: per node its bounds, item and straddler lists, item count,
/// parent and children; per item its value, next link and flag. The names here are views of the
/// coder tables underneath, so the table helpers (Depth, Cost, IsMarked) read the same arrays.
/// </summary>
internal abstract class SpatialTreeStorage<TBounds, TPoint, TItem> : BufferedCoder<TBounds, TPoint, TItem>, ICountedTree, IBoundaryProvider<TBounds>
    where TBounds : struct
    where TPoint : struct
    where TItem : struct
{
    /// <summary>childCount is the radix: 4 for a quadtree, 8 for an octree.</summary>
    protected SpatialTreeStorage(int childCount, TBounds rootBounds) : base(childCount, rootBounds)
    {
    }

    public int ChildCount => Radix;

    /// <summary>The root node of the tree.</summary>
    public Boundaries<TBounds> TreeBounds => Root;

    protected int ChildShift => ShiftBits;

    /// <summary>Items a leaf holds before it splits: radix squared minus one.</summary>
    protected int MaxLeafItems => Mask;

    protected TBounds RootBounds { get => DefaultValue; set => DefaultValue = value; }

    protected internal TBounds[] NodeBounds { get => Values; set => Values = value; }

    /// <summary>Head of each node's leaf item list, -1 when none (or the node is split).</summary>
    protected internal int[] NodeItems { get => Index; set => Index = value; }

    /// <summary>Head of each node's list of items that span several children.</summary>
    protected internal int[] NodeStraddlers { get => Heads; set => Heads = value; }

    protected internal int[] NodeParents { get => Order; set => Order = value; }

    /// <summary>ChildCount slots per node, at node &lt;&lt; ChildShift; -1 for no child.</summary>
    protected internal int[] NodeChildren { get => Links; set => Links = value; }

    /// <summary>Leaf item count of each node; -1 once the node has split.</summary>
    protected internal sbyte[] NodeItemCounts { get => Levels; set => Levels = value; }

    protected int NodeCount { get => Pending; set => Pending = value; }

    protected int NodeCapacity { get => Limit; set => Limit = value; }

    protected internal TItem[] Items { get => Buffer; set => Buffer = value; }

    protected internal int[] ItemNext { get => Next; set => Next = value; }

    protected bool[] ItemFlags { get => Marked; set => Marked = value; }

    protected int ItemCount { get => Total; set => Total = value; }

    protected int ItemCapacity { get => Capacity; set => Capacity = value; }

    /// <summary>Head of the free item list, -1 when full.</summary>
    protected int FirstFreeItem { get => LastIndex; set => LastIndex = value; }

    protected TItem[] items => Buffer;
    protected TItem[] itemValues => Buffer;
    protected int[] nextItem => Next;
    protected TBounds[] nodeBounds => Values;
    protected int[] leafItems => Index;
    protected int[] sharedItems => Heads;
    protected int[] childNodes => Links;

    protected bool GetItemFlag(int item) => IsMarked(item);

    protected void SetItemFlag(int item, bool value) => SetMarked(item, value);

    /// <summary>A flagged item: one met again on insert as a boundary duplicate.</summary>
    protected bool IsBoundaryItem(int item) => IsMarked(item);

    protected int GetStraddlerCount(int node) => Depth(node);

    /// <summary>The node's cost: its leaf items plus its straddlers.</summary>
    protected int GetNodeKind(int node) => Cost(node);
}
