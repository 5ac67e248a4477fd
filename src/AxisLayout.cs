using System;

/// <summary>
/// The grid layout of a container along one axis. Children occupy a range of cells; each cell is as wide as
/// the widest single-cell child in it, cells holding an expanding child share the space left over, and every
/// child is placed in its cells, stretched or aligned to the start. The map reads the axis' values.
/// </summary>
internal sealed class AxisLayout<T>
{
    private readonly T owner;
    private readonly IIndexMap<T> map;
    private CaseKind pending = CaseKind.InvalidateMeasure;
    private int first;
    private int[] sizes = new int[0];
    private bool[] expands = new bool[0];
    private int[] offsets = new int[] { 0 };
    private int minimumSize;

    public AxisLayout(T owner, IIndexMap<T> map)
    {
        this.owner = owner;
        this.map = map;
    }

    /// <summary>The first cell children occupy and the end of the cells (one past the last), as the map's edges are.</summary>
    public Point Range => Point.Create(first, first + sizes.Length);

    /// <summary>The size the cells need, plus the container's insets.</summary>
    public int MinimumSize
    {
        get
        {
            Measure();
            return minimumSize;
        }
    }

    /// <summary>True when some cell expands, so the content takes all the space given.</summary>
    public bool IsStretched
    {
        get
        {
            Measure();
            return CountExpanding() > 0;
        }
    }

    /// <summary>Records a change; only the strongest kind pending is kept.</summary>
    public void Invalidate(CaseKind kind)
    {
        if (kind > pending)
            pending = kind;
    }

    /// <summary>The start of a cell, relative to the inner edge; one past the last cell gives the end of the content.</summary>
    public int GetOffset(int cell)
    {
        int index = Math.Max(0, Math.Min(cell - first, offsets.Length - 1));
        return offsets[index];
    }

    /// <summary>Measures and arranges when something changed; true if it did.</summary>
    public bool Validate()
    {
        if (pending == CaseKind.None)
            return false;
        Measure();
        Arrange();
        pending = CaseKind.None;
        return true;
    }

    /// <summary>The children that take part in the layout (hollow ones are left out).</summary>
    private T[] Children()
    {
        IReadOnlyList<T> children = map.GetChildren(owner);
        int count = 0;
        T[] result = new T[children.Length];
        for (int i = 0; i < children.Length; i++)
        {
            T child = children.GetAt(i);
            if (!map.IsFixedType(child))
                result[count++] = child;
        }
        Array.Resize(ref result, count);
        return result;
    }

    /// <summary>The last cell of a child: the map gives its cells as a start and an end past the last (Rect's Right/Bottom).</summary>
    private static int Last(Point cells) => Math.Max(cells.X, cells.Y - 1);

    private int Need(T child)
    {
        Pair<int, int> margin = map.GetMaxSize(child);
        return map.GetAbsolutePosition(child) + margin.First + margin.Second;
    }

    private void Measure()
    {
        if (pending < CaseKind.InvalidateMeasure)
            return;
        int low = int.MaxValue, high = int.MinValue;
        foreach (T child in Children())
        {
            Point cells = map.GetOrigin(child);
            low = Math.Min(low, cells.X);
            high = Math.Max(high, Last(cells));
        }
        if (low > high)
            low = high = 0;
        first = low;
        sizes = new int[high - low + 1];
        expands = new bool[sizes.Length];
        // Single cells first, then spans take what their cells still lack in the last cell.
        for (int pass = 0; pass < 2; pass++)
        {
            foreach (T child in Children())
            {
                Point cells = map.GetOrigin(child);
                int start = cells.X - first, end = Last(cells) - first;
                if ((start == end) != (pass == 0))
                    continue;
                int have = 0;
                for (int i = start; i <= end; i++)
                    have += sizes[i];
                sizes[end] += Math.Max(0, Need(child) - have);
                if (map.TestFlagX(child))
                    expands[end] = true;
            }
        }
        Pair<int, int> insets = map.GetMinSize(owner);
        minimumSize = insets.First + insets.Second;
        foreach (int size in sizes)
            minimumSize += size;
        pending = CaseKind.InvalidateArrange;
    }

    private void Arrange()
    {
        Pair<int, int> insets = map.GetMinSize(owner);
        int extra = Math.Max(0, map.GetWidth(owner) - minimumSize);
        int expanding = CountExpanding(), shares = expanding;
        offsets = new int[sizes.Length + 1];
        for (int i = 0, given = 0; i < sizes.Length; i++)
        {
            int size = sizes[i];
            if (expands[i])
            {
                // The leftover space is shared evenly; the last expanding cell takes the remainder.
                int share = --expanding == 0 ? extra - given : extra / shares;
                size += share;
                given += share;
            }
            offsets[i + 1] = offsets[i] + size;
        }
        foreach (T child in Children())
        {
            Point cells = map.GetOrigin(child);
            Pair<int, int> margin = map.GetMaxSize(child);
            int start = GetOffset(cells.X) + insets.First + margin.First;
            int slot = GetOffset(Last(cells) + 1) + insets.First - margin.Second - start;
            int preferred = map.GetAbsolutePosition(child);
            int size = map.IsMaxSizeSet(child) ? slot : Math.Min(preferred, slot);
            map.ApplyLayout(child, start, Math.Max(0, size), Math.Max(size, preferred));
        }
    }

    private int CountExpanding()
    {
        int count = 0;
        foreach (bool expand in expands)
            if (expand)
                count++;
        return count;
    }
}
