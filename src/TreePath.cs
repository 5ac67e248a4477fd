/*
 * Immutable path from a tree's top level down to one row: each segment stores a row index and the
 * source it indexes, linked to its parent segment. Resolve builds a path by walking row cursors
 * and expanding each level on the way. Paths compare segment by segment, flatten root-first into
 * segments or an index list, and print as slash-separated indices.
 */
using System;

internal sealed class TreePath : IEquatable<TreePath>
{
    private readonly IEnumerableSource source;

    private readonly TreePath parent;

    private readonly int index;

    public IEnumerableSource Source { get { return source; } }

    public TreePath Parent { get { return parent; } }

    public int Index { get { return index; } }

    [Factory]
    public static TreePath Resolve(ArrayReader indices, ITreeRowCursor root)
    {
        // A missing root, an index list that fails IsValid, or an empty list yields null.
        if (root == null || !indices.IsValid(-1) || indices.Length < 1)
        {
            return null;
        }

        ITreeRowCursor cursor = root;
        int row = indices.GetItem(0).ToInt32(-1);
        int depth = 0;

        while (true)
        {
            // Each index must be within its level's row count. For indices 2, 0 the code checks
            // row 2 of the root, expands it and advances into its child view, then checks row 0
            // there and returns that row's path.
            if (cursor == null || row < 0 || row >= cursor.Length)
            {
                return null;
            }

            if (++depth >= indices.Length)
            {
                return cursor.GetPath(row);
            }

            cursor.Seek(row);
            cursor = cursor.Advance(row);
            row = indices.GetItem(depth).ToInt32(-1);
        }
    }

    public bool Equals(TreePath query)
    {
        if (query == null)
        {
            return false;
        }

        if (ReferenceEquals(query, this))
        {
            return true;
        }

        if (index != query.index)
        {
            return false;
        }

        // Sources are compared by reference and parents recursively, so two paths match only when
        // they run over the same source objects.
        if (query.source != source)
        {
            return false;
        }

        return EqualityHelper<TreePath>.AreEqual(parent, query.parent);
    }

    /// <summary>
    /// Contain this path in an array.
    /// </summary>
    [HotPath]
    public TreePath[] ToSegments()
    {
        IDeque<TreePath> pathList = new Deque<TreePath>(12);

        var scan = this;
        do
        {
            pathList.PushFirst(scan);
            scan = scan.Parent;
        }
        while (scan != null);

        // For example, the path printed 1/4 gives the segment for 1 first, then the one for 1/4.
        return pathList.ToArray();
    }

    /// <summary>
    /// Export this path as a list of indices.
    /// </summary>
    [HotPath]
    public ArrayBuilder ToIndexList()
    {
        IDeque<int> pathList = new Deque<int>(12);

        for (TreePath scan = this; scan != null; scan = scan.parent)
        {
            pathList.PushFirst(scan.index);
        }

        var result = new ArrayBuilder();
        while (pathList.Length > 0)
        {
            result.AddItem().SetValue(pathList.PopFirst());
        }

        return result;
    }

    public override string ToString()
    {
        var builder = default(CharArrayBuilder);
        ToStringBuilder(builder = new CharArrayBuilder(32));
        return builder.ToString();
    }

    internal TreePath(TreePath parent, IEnumerableSource source, int index)
    {
        this.source = source;
        this.parent = parent;
        this.index = index;
    }

    void ToStringBuilder(CharArrayBuilder builder)
    {
        if (parent != null)
        {
            parent.ToStringBuilder(builder);
            builder.Append("/");
        }

        builder.Append(index, NumberStyle.Decimal);
    }
}
