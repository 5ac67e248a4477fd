/// <summary>
/// Collects vertex attributes and builds an interleaved vertex format from them.
/// </summary>
internal sealed class VertexLayoutBuilder
{
    private readonly IIndexedList<IUpdatable> attributes;

    public VertexLayoutBuilder Add(IUpdatable attribute)
    {
        attributes.Add(attribute);
        return this;
    }

    /// <summary>
    /// Attributes are stored in the order they were added; alignment is passed through to
    /// InterleavedFormat.
    /// </summary>
    public IVertexWriter Build(int alignment = 4)
    {
        // The list is copied to an array, so later calls to Add do not affect formats already
        // built.
        return new InterleavedFormat(attributes.ToArray(), alignment);
    }

    internal VertexLayoutBuilder()
    {
        attributes = new ArrayList<IUpdatable>(12);
    }
}
