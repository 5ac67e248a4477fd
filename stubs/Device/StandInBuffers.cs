// Stand-in for the graphics device: no driver, buffers are kept in memory.
using System;

/// <summary>The bytes of one stand-in buffer, with the id the device handed out for it.</summary>
internal sealed class StandInMemory
{
    private ByteBuffer bytes;

    public StandInMemory(int id, int size)
    {
        Id = id;
        bytes = ByteBuffer.Allocate(Math.Max(1, size));
    }

    public int Id { get; }

    /// <summary>What was written to the buffer so far.</summary>
    public ByteBuffer Bytes => bytes;

    /// <summary>Dynamic buffers map their memory; the others are written through a copy.</summary>
    public static ValueKind UsageOf(ShapeFlags flags) => (flags & ShapeFlags.Dynamic) != 0 ? ValueKind.Ready : ValueKind.Static;

    public unsafe void Write(IntPtr data, int offset, int length)
    {
        Buffer.MemoryCopy((void*)data, (void*)(bytes.Address + offset), bytes.Capacity - offset, length);
    }

    public void Release()
    {
        if (bytes != null)
        {
            bytes.Dispose();
            bytes = null;
        }
    }
}

/// <summary>An index buffer of the stand-in device.</summary>
internal sealed class StandInIndexBuffer : IndexBuffer
{
    private readonly StandInMemory memory;

    public StandInIndexBuffer(int id, int count, ValueKind usage) : base(count, 4, usage)
    {
        memory = new StandInMemory(id, count * 4);
    }

    public StandInMemory Memory => memory;

    public override IntPtr NativeHandle => (IntPtr)memory.Id;

    protected override string DebugName => "IndexBuffer";

    protected override IntPtr MapNative(Anchor anchor) => memory.Bytes.Address;

    protected override void WriteNative(IntPtr data, int offset, int length) => memory.Write(data, offset, length);

    protected override void ReleaseResources()
    {
        memory.Release();
        base.ReleaseResources();
    }
}

/// <summary>A vertex array of the stand-in device.</summary>
internal sealed class StandInVertexArray : VertexArray
{
    private readonly StandInMemory memory;

    public StandInVertexArray(int id, VertexLayout layout, int count, ValueKind usage) : base(layout, count, usage)
    {
        memory = new StandInMemory(id, count * layout.Stride);
    }

    public StandInMemory Memory => memory;

    public override IntPtr NativeHandle => (IntPtr)memory.Id;

    protected override string DebugName => "VertexArray";

    protected override IntPtr MapNative(Anchor anchor) => memory.Bytes.Address;

    protected override void WriteNative(IntPtr data, int offset, int length) => memory.Write(data, offset, length);

    protected override void ReleaseResources()
    {
        memory.Release();
        base.ReleaseResources();
    }
}

/// <summary>The buffer factory of the stand-in device.</summary>
internal sealed class StandInBufferFactory : BufferFactory
{
    private readonly StandInDevice device;

    public StandInBufferFactory(StandInDevice device)
    {
        this.device = device;
    }

    /// <summary>No structured buffer mode: the base refuses structured buffers.</summary>
    protected override Edge BufferLimits => new Edge(0, 0, 0);

    public override IndexBuffer GetGrid(int count, ShapeFlags flags)
    {
        return new StandInIndexBuffer(device.NextId(), count, StandInMemory.UsageOf(flags));
    }

    public override IndexBuffer GetGridFromIndices(int[] indices, int offset = 0, int count = 0)
    {
        if (count <= 0)
        {
            count = indices.Length - offset;
        }
        IndexBuffer buffer = new StandInIndexBuffer(device.NextId(), count, ValueKind.Static);
        buffer.WriteIndices(0, indices, offset, count);
        return buffer;
    }

    public override VertexArray GetView(VertexLayout layout, int count, ShapeFlags flags)
    {
        return new StandInVertexArray(device.NextId(), layout, count, StandInMemory.UsageOf(flags));
    }

    public override VertexArray GetViewWith(VertexLayout layout, ByteBuffer data)
    {
        int count = data.Limit / layout.Stride;
        VertexArray array = new StandInVertexArray(device.NextId(), layout, count, ValueKind.Static);
        array.WriteRange(0, data, 0, count);
        return array;
    }

    /// <summary>Vertices are kept as bytes, so every element can be stored.</summary>
    public override bool Contains(VertexElement element) => true;
}

/// <summary>A render group of the stand-in device: it owns its vertex, index and instance buffers.</summary>
internal sealed class StandInGroup : GeometryBuffer
{
    public StandInGroup(VertexArray vertices, IndexBuffer indices, VertexArray instances)
    {
        vertexBuffer = vertices;
        normalBuffer = indices;
        indexBuffer = instances;
    }
}
