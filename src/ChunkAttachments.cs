/// <summary>The attachments planted on a terrain chunk; the view sets the unit of the tile's model before planting.</summary>
internal sealed class ChunkAttachments
{
    /// <summary>The unit that planted positions and sizes are measured in.</summary>
    public UnitOfMeasure Options { get; set; }
}
