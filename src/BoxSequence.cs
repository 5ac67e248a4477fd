/// <summary>
/// A box made of boxes. ArrangeItems places the items and returns the extent of the whole: across (X),
/// down (Y) and the baseline (Z); Edge.Empty when there are no items.
/// </summary>
internal abstract class BoxSequence : LayoutBox
{
    private readonly ArrayList<LayoutBox> items = new ArrayList<LayoutBox>();

    private Size2[] offsets;

    private Edge extent;

    protected IReadOnlyList<LayoutBox> Items => items;

    public void Add(LayoutBox item)
    {
        items.Add(item);
        offsets = null;
    }

    public override int Height => Arrange().X;

    public override int Advance => Arrange().Y;

    public override int Baseline => Arrange().Z;

    protected abstract Edge ArrangeItems(Size2[] offsets);

    /// <summary>An empty sequence of the same kind, for the items that continue this one; keepMargin keeps its margin.</summary>
    protected abstract BoxSequence CreateSibling(bool keepMargin);

    protected override void Render(RenderContext context)
    {
        Arrange();
        for (int i = 0; i < items.Length; i++)
        {
            items.GetAt(i).Paint(context, offsets[i]);
        }
    }

    /// <summary>Places the items once after they change; an empty sequence has no extent.</summary>
    private Edge Arrange()
    {
        if (offsets == null)
        {
            offsets = new Size2[items.Length];
            extent = ArrangeItems(offsets);
            if (items.Length == 0)
            {
                extent = Edge.Zero;
            }
        }
        return extent;
    }
}
