/// <summary>
/// Serves exactly one shape from a single stream, loading it on first use and caching it. Every
/// metadata getter goes through LoadShape, so the first query reads and transforms the shape.
/// GetShape and IsValid consume the reader by clearing the data reference. After that IsEmpty is
/// true, and every getter returns its empty value.
/// </summary>
internal sealed class CshShapeReader : ShapeReaderBase
{
    // Attributes

    private IFlagged imShapeData;
    /// <summary>
    /// Cached shape after the modifier's transforms, or null when not loaded yet or invalidated.
    /// </summary>
    private IVectorShape omShape;

    // Constructors

    internal CshShapeReader(IFlagged shapeData)
        : base(RouteKind.Geographic | RouteKind.Properties | RouteKind.Elevation)
    {
        this.imShapeData = shapeData;
    }

    // Properties

    public override bool IsEmpty
    {
        get { return this.imShapeData == null; }
    }

    // Methods

    public override CoordinateSystem GetCoordinateSystem()
    {
        return (this.IsEmpty) ? null : this.LoadShape().Anchor;
    }

    public override int GetCount()
    {
        // Reports 0 while the one shape is still pending and -1 once it has been taken.
        return (this.IsEmpty) ? -1 : 0;
    }

    public override ArrayReader GetAlignment()
    {
        return (this.IsEmpty) ? null : this.LoadShape().Alignment;
    }

    public override Alignment GetOrigin()
    {
        return (this.IsEmpty) ? Alignment.None : this.LoadShape().Mode;
    }

    public override StyleFlags2 GetStyle()
    {
        return (this.IsEmpty) ? StyleFlags2.None : this.LoadShape().Style;
    }

    public override IVectorShape GetShape()
    {
        IVectorShape outputShape;

        if (!this.IsEmpty)
        {
            outputShape = this.LoadShape();
            // Clearing the data makes IsEmpty true, so the shape is returned only once; later
            // calls yield null.
            this.imShapeData = null;
            this.omShape = null;
        }
        else
        {
            outputShape = null;
        }

        return outputShape;
    }

    public override bool IsValid()
    {
        bool outputState;

        if (!this.IsEmpty)
        {
            // Skips the single shape without loading it, which leaves the reader empty.
            this.omShape = null;
            this.imShapeData = null;
            outputState = true;
        }
        else
        {
            outputState = false;
        }

        return outputState;
    }

    protected override void ReleaseResources()
    {
        this.imShapeData = null;
        this.omShape = null;
        base.ReleaseResources();
    }

    protected override void OnModifierChanged()
    {
        // Dropping only the cache makes the next LoadShape re-read the stream and apply the new
        // modifier.
        this.omShape = null;
    }

    private IVectorShape LoadShape()
    {
        if (this.omShape == null)
        {
            // Each load opens a fresh stream on the stored data, so a reload after a modifier
            // change starts from the raw shape.
            this.omShape = ShapeBase.Read(this.imShapeData.OpenStream());

            IRouteKey modifier = this.GetModifierOrDefault();

            // Index 0 is used because this reader yields only one shape. The coordinate system the
            // modifier returns for the shape's Anchor is passed to Clip.
            this.omShape = ((IVectorTransforms)this.omShape).Clip(
                modifier.Replace(0, this.omShape.Anchor));
            // The alignment step runs second, on the already clipped shape, using the alignment
            // that the modifier returns for that shape.
            this.omShape = ((IVectorTransforms)this.omShape).ClipBy(
                modifier.ReplaceAlign(0, this.omShape.Alignment));
        }

        return this.omShape;
    }
}
