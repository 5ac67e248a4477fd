using System;
using System.Diagnostics;

/// <summary>
/// Generates a chunk's indices on the device: the primary buffer holds the patch data the
/// technique reads, the secondary buffer receives the generated indices.
/// </summary>
internal sealed class ChunkUploader : DisposableBase
{
    private readonly IElementNode device;
    private readonly VertexLayout layout;
    private IndexBuffer primaryBuffer;
    private IndexBuffer secondaryBuffer;
    private double elapsedMs;

    public ChunkUploader(IElementNode device, IndexBuffer indexBuffer, VertexLayout layout)
    {
        this.device = device;
        this.layout = layout;
        this.primaryBuffer = indexBuffer;
        this.secondaryBuffer = device.Buffers.CreateIndexBuffer(indexBuffer.Capacity, ShapeFlags.Dynamic);
    }

    public IGridBuffer PrimaryBuffer
    {
        get { return (IGridBuffer)this.primaryBuffer; }
    }

    public IndexBuffer SecondaryBuffer
    {
        get { return this.secondaryBuffer; }
    }

    /// <summary>
    /// The time the last dispatch took, in milliseconds.
    /// </summary>
    public double ElapsedMs
    {
        get { return this.elapsedMs; }
    }

    /// <summary>
    /// Writes the generator's indices into the secondary buffer and returns the bytes moved.
    /// </summary>
    public long Dispatch(IStreamSource effect, object queue, IndexBuffer2 generator, object pool)
    {
        Stopwatch watch = Stopwatch.StartNew();
        long bytes = 0L;

        if(generator.Write(this.secondaryBuffer, 0, Anchor.Begin))
        {
            bytes = generator.Size * 4L;
        }

        this.elapsedMs = watch.Elapsed.TotalMilliseconds;

        return bytes;
    }

    protected override void ReleaseResources()
    {
        if(this.secondaryBuffer != null)
        {
            this.secondaryBuffer.Dispose();
            this.secondaryBuffer = null;
        }

        this.primaryBuffer = null;
        base.ReleaseResources();
    }
}
