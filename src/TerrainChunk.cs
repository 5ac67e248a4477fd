/*
 * A terrain chunk shared by several ChunkResources instances, each made per render device.
 * AddInstance registers an instance and hands it the three slot bindings of every texture layer.
 * It then attaches the instance's index and vertex sources as children of the chunk buffer's
 * streams, and RemoveInstance detaches them again. Refresh invalidates the texture cache and the
 * trees of every instance. Equality is object identity.
 */
using System;

/// <summary>
/// Represents a terrain tile sample, positional alignment is defined by management class.
/// </summary>
internal sealed partial class TerrainChunk : DisposableBase, IComparableKey, IEquatable<IComparableKey>, Disposable, IDisposableResource, IDisposable
{
    public ExportFlags Renderer
    {
        get
        {
            return renderer;
        }
    }

    public MeshBuffer Buffer
    {
        get
        {
            return buffer;
        }
    }

    public TerrainChunk Clone()
    {
       // Builds no new chunk; it casts whatever TryAcquire returns.
       return (TerrainChunk)TryAcquire();
    }

    public void Refresh()
    {
        if (textureCache != null)
        {
            textureCache.Invalidate();
        }

        for (int i = 0; i < instances.Length; i++)
        {
            foreach (ITree tree in instances.GetAt(i).Trees)
            {
                tree.Invalidate();
            }
        }
    }

    public IGridCell Create(RenderContext context)
    {
        return new ChunkResources(this, context.Device);
    }

    public bool Equals(IComparableKey other)
    {
        // Identity comparison matches GetHashCode, which mixes the object itself.
        return other == this;
    }

    public override int GetHashCode()
    {
        return HashCodeCombiner.MixObject(this, 0);
    }

    protected override void ReleaseResources()
    {
        if (buffer != null)
        {
            buffer.Dispose();
            buffer = null;
        }

        if (textureCache != null)
        {
            textureCache.Dispose();
            textureCache = null;
        }

        instances = null;
        sources = null;
        heights = null;
        layers = null;
        extents = null;
        lodLevels = null;
        base.ReleaseResources();
    }

    internal void AddInstance(ChunkResources instance)
    {
        instances.Add(instance);
        IndexComposite indices;

        // Only texture layers contribute, each with its three slots; later Bind and Unbind calls
        // on those bindings keep instances in step.
        for (int i = 0; i < layers.Length; i++)
        {
            TerrainLayer2 layer = layers.GetAt(i);

            if (layer.Kind == TerrainLayerKind.Texture)
            {
                for (int j = 0; j < 3; j++)
                {
                    instance.AddBinding(layer.Textures.Slot(j));
                }
            }
        }

        // GPU buffering.
        indices = (IndexComposite)buffer.IndexStream;

        if (indices != null)
        {
            // If attaching the index source fails, the failure is reported and the method returns
            // before the vertex source is handled.
            IBufferedCounter counter = (IBufferedCounter)instance.IndexSource.TryAcquire();

            try
            {
                indices.AddChild(counter);
            }
            catch (TinmanException ex)
            {
                TinmanException.ReportImpossible("TerrainBuffer.TerrainBufferResource_Add", ex);
                return;
            }
        }

        // An instance without a vertex source is finished after the index stage.
        if (instance.VertexSource == null)
        {
            return;
        }

        ChildBroadcaster vertices;

        if ((vertices = (ChildBroadcaster)buffer.VertexStream) != null)
        {
            IIndexedWriter writer = (IIndexedWriter)instance.VertexSource.TryAcquire();

            try
            {
                vertices.AddChild(writer);
            }
            catch (TinmanException ex)
            {
                TinmanException.ReportImpossible("TerrainBuffer.TerrainBufferResource_Add", ex);
            }
        }
    }

    internal void RemoveInstance(ChunkResources instance)
    {
        instances.Remove(instance);

        // Each stream is detached only when the instance has the matching source.
        if (instance.IndexSource != null)
        {
            ((IndexComposite)buffer.IndexStream).RemoveChild(instance.IndexSource);
        }

        if (instance.VertexSource != null)
        {
            ((ChildBroadcaster)buffer.VertexStream).RemoveChild(instance.VertexSource);
        }
    }
}
