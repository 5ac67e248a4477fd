/*
 * Collects the draw commands for one pass and tracks which screen areas are already covered.
 * Enqueue appends a RenderCommand and returns a 1-based id, which GetCommand and GetLineIndex
 * accept. IsVisible consults a TileCoverage grid sized by Size and records bounds it reports as
 * not intersecting. Changes to the commands, size or coverage set the dirty flag.
 */
using System;

internal sealed partial class RenderQueue : IRenderEvents
{
    public Size2 Size
    {
        set {
            if (this.size.Equals(value))
            {
                return;
            }
            this.size = value;
            // An empty size drops the coverage, which makes IsVisible report everything as
            // visible.
            this.coverage = (this.size.Equals(Size2.Empty) ? null : TileCoverage.Create(this.size.Width, this.size.Height, Visibility.Visible));
            this.dirty = true;
        }
    }

    public RenderQueue()
    {
        this.size = Size2.Empty;
        this.commands = new ArrayList<RenderCommand>(12);
        this.comparison = new Comparison2<RenderCommand>(DefaultComparers<RenderCommand>.Default);
    }

    public int Enqueue(INode node, Rect bounds, Vector2f offset = default(Vector2f), float scale = 0f, int layer = 0)
    {
        // Empty bounds or an invalid scale are refused with id 0, which GetCommand maps to Empty.
        if (bounds.IsEmpty || MathUtil.IsInvalid(scale))
        {
            return 0;
        }
        this.commands.Add(new RenderCommand(node, bounds, offset, scale, layer));
        this.dirty = true;
        // The new count is the 1-based id: the first command gets id 1 and lives at index 0.
        return this.commands.Count;
    }

    public void Reset()
    {
        this.commands.Clear();
        this.dirty = true;
        if (this.coverage != null)
        {
            // The coverage grid is kept and updated through InsertLevels rather than rebuilt.
            this.coverage.InsertLevels();
        }
    }

    [HotPath]
    public RenderCommand GetCommand(int id)
    {
        int index = id - 1;
        id = index;
        if (index < 0 || id >= this.commands.Count)
        {
            return RenderCommand.Empty;
        }
        return this.commands.Get(id);
    }

    public void Begin(RenderContext context)
    {
        this.context = context;
    }

    public void End()
    {
        this.context = null;
    }

    public void TrySetSize(Size2 value)
    {
        // Only fills in a size that has not been set yet; a size that is already set is left
        // unchanged here.
        if (this.size.Equals(Size2.Empty))
        {
            this.Size = value;
        }
    }

    public void Reserve(int count)
    {
    }

    public bool IsVisible(Rect bounds)
    {
        if (this.coverage == null)
        {
            return true;
        }
        // A non-negative Intersects result means visible. Otherwise the bounds are inserted into
        // the coverage, the queue is marked dirty and false is returned.
        if (this.coverage.Intersects(bounds.Left, bounds.Top, bounds.Width, bounds.Height, Orientation.Any) >= 0)
        {
            return true;
        }
        this.dirty = true;
        this.coverage.Insert(bounds.Left, bounds.Top, bounds.Width, bounds.Height, Orientation.Any);
        return false;
    }

    [HotPath]
    public int GetLineIndex(int id)
    {
        int index = id - 1;
        id = index;
        if (index >= 0 && this.lineIndices != null && id < this.lineIndices.Length)
        {
            return this.lineIndices[id];
        }
        return -1;
    }

    private readonly Comparison2<RenderCommand> comparison;
    private bool sorted;
    private RenderContext context;
    private readonly ArrayList<RenderCommand> commands;
    private bool dirty;
    private int[] order;
    private int orderCount;
    private TileCoverage coverage;
    private Size2 size;
    private int[] lineIndices;
}
