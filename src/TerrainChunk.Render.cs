/// <summary>The chunk's render batch, apart from the rest since it needs the renderer's types.</summary>
internal sealed partial class TerrainChunk
{
    private RenderBatch batch;

    public RenderBatch Batch
    {
        get
        {
            return batch;
        }
    }
}
