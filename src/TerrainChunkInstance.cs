using System.Collections.Generic;

/// <summary>
/// The resources of a terrain chunk on one device: the texture bindings of the chunk's texture
/// layers, the texture trees they sample, and the index and vertex sinks the chunk's mesh buffer
/// writes into. It joins the chunk when made and leaves it when released.
/// </summary>
internal sealed class TerrainChunkInstance : ResourceBase
{
    private TerrainChunk chunk;

    private IElementNode device;

    private readonly ArrayList<TerrainLayerBinding> bindings = new ArrayList<TerrainLayerBinding>(12);

    private readonly List<ITree> trees = new List<ITree>();

    private IndexComposite indexSource;

    private ChildBroadcaster vertexSource;

    internal TerrainChunkInstance(TerrainChunk owner, IElementNode target)
    {
        chunk = owner;
        device = target;
        indexSource = new IndexComposite();
        vertexSource = new ChildBroadcaster();
        owner.AddInstance(this);
    }

    /// <summary>The texture trees sampled by this instance.</summary>
    public IEnumerable<ITree> Trees
    {
        get
        {
            return trees;
        }
    }

    public IBufferedCounter IndexSource
    {
        get
        {
            return indexSource;
        }
    }

    public IIndexedWriter VertexSource
    {
        get
        {
            return vertexSource;
        }
    }

    public override ValueKind Usage
    {
        get
        {
            return ValueKind.Ready;
        }
    }

    /// <summary>The instance holds no device memory itself; its textures count in their own resources.</summary>
    public override long ByteSize
    {
        get
        {
            return 0L;
        }
    }

    protected override string DebugName
    {
        get
        {
            return nameof(TerrainChunkInstance);
        }
    }

    /// <summary>Adds a binding once; the tree of its texture is sampled from then on.</summary>
    public void AddBinding(TerrainLayerBinding binding)
    {
        if (bindings.Contains(binding))
        {
            return;
        }

        bindings.Add(binding);
        if (binding.Texture is ITree tree && !trees.Contains(tree))
        {
            trees.Add(tree);
        }
    }

    public void RemoveBinding(TerrainLayerBinding binding)
    {
        if (!bindings.Remove(binding))
        {
            return;
        }

        if (binding.Texture is ITree tree)
        {
            trees.Remove(tree);
        }
    }

    protected override void ReleaseResources()
    {
        if (chunk != null)
        {
            chunk.RemoveInstance(this);
            chunk = null;
        }

        if (indexSource != null)
        {
            indexSource.Dispose();
            indexSource = null;
        }

        if (vertexSource != null)
        {
            vertexSource.Dispose();
            vertexSource = null;
        }

        bindings.Clear();
        trees.Clear();
        device = null;
        base.ReleaseResources();
    }
}
