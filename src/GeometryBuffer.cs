/*
 * Groups a required vertex buffer with optional index and normal buffers as one render resource.
 * Usage, ByteSize, OnBoundChanged and ReleaseResources each visit all three, and skip null
 * optional buffers where they check for them. The vertex buffer must therefore be set before these
 * are used. ReleaseResources disposes the buffers and clears the fields.
 */
using System;

internal abstract partial class GeometryBuffer : ResourceBase, IRenderGroup, IGridCell, IAcquirable<IGridCell>, Disposable, IDisposableResource, IDisposable, IBufferView
{
    [Borrowed]
    protected IndexBuffer normalBuffer;

    [Borrowed]
    protected VertexArray indexBuffer;

    [Borrowed]
    protected VertexArray vertexBuffer;

    public override ValueKind Usage
    {
        get
        {
            // Unavailable wins over Pending: a Ready vertex buffer with a Pending index buffer and
            // an Unavailable normal buffer reports Unavailable.
            if (vertexBuffer.Value == ValueKind.Unavailable ||
                (normalBuffer != null && normalBuffer.Value == ValueKind.Unavailable) ||
                (indexBuffer != null && indexBuffer.Value == ValueKind.Unavailable))
                return ValueKind.Unavailable;

            if (vertexBuffer.Value == ValueKind.Pending ||
                (normalBuffer != null && normalBuffer.Value == ValueKind.Pending) ||
                (indexBuffer != null && indexBuffer.Value == ValueKind.Pending))
                return ValueKind.Pending;

            return ValueKind.Ready;
        }
    }

    public IndexBuffer NormalBuffer { get => normalBuffer; }
    public VertexArray IndexBuffer { get => indexBuffer; }

    public override long ByteSize =>
        ArrayUtil.SizeOf((IBufferView)normalBuffer) +
        ArrayUtil.SizeOf((IBufferView)indexBuffer) +
        ArrayUtil.SizeOf((IBufferView)vertexBuffer);

    public VertexArray VertexBuffer { get => vertexBuffer; }

    protected sealed override string DebugName => "GeometryBuffer";

    protected sealed override void OnBoundChanged()
    {
        // Validate decides the direction, +1 when it passes and -1 otherwise, and that value is
        // applied to each present buffer.
        var increment = Validate() ? 1 : -1;

        ((IGridCell)vertexBuffer).ValidateAt(increment);

        if (indexBuffer != null)
            ((IGridCell)indexBuffer).ValidateAt(increment);

        if (normalBuffer != null)
            ((IGridCell)normalBuffer).ValidateAt(increment);
    }

    /// <summary>
    /// Each field is nulled after disposal, so a second call does nothing more for it.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (normalBuffer != null)
        {
            normalBuffer.Dispose();
            normalBuffer = null;
        }

        if (indexBuffer != null)
        {
            indexBuffer.Dispose();
            indexBuffer = null;
        }

        if (vertexBuffer != null)
        {
            vertexBuffer.Dispose();
            vertexBuffer = null;
        }

        base.ReleaseResources();
    }
}
