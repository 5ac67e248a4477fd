internal sealed partial class Triangulator2
{
    /// <summary>True while the triangulation is a contiguous span of ids, which the device path draws.</summary>
    public bool UseGpu => UsesAlternateMode;

    /// <summary>The buffer positions of the unique vertex ids.</summary>
    public IReadOnlyArray<int> Pool => Vertices;

    public ArrayList<int> BuildIndices(IndexBuffer2 parameters, bool preserve, ArrayList<int> output) => Triangulate(parameters, preserve, output);

    public bool IsCurrent(IndexBuffer2 parameters) => IsUpToDate(parameters);

    public void Update(IndexBuffer2 parameters) => Prepare(parameters);

    /// <summary>Forces the next IsCurrent to fail (SyncStamp).</summary>
    public void Invalidate() => SyncStamp();

    /// <summary>The whole triangulated range, drawn as the wireframe overlay.</summary>
    public IndexRange Wireframe() => GetLastRange();
}

internal partial struct IndexRange
{
    /// <summary>Sets the draw state for the range (Apply).</summary>
    public void Draw(IGridState state) => Apply(state);
}
