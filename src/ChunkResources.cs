using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// The device resources of one terrain chunk, made by <see cref="TerrainChunk.Create"/>: its
/// vertices, the fences that order index, object and upload work between frames, the attachment
/// stream, the trees whose textures it binds, and the index and vertex sinks that join the chunk's
/// mesh buffer while the resources live.
/// </summary>
internal sealed class ChunkResources : ResourceBase
{
    /// <summary>
    /// A fence that is signalled when queued work ends; Wait blocks until then or the timeout.
    /// </summary>
    internal sealed class Fence
    {
        private bool pending;

        public void Begin()
        {
            lock(this)
            {
                this.pending = true;
            }
        }

        public void Signal()
        {
            lock(this)
            {
                this.pending = false;
                Monitor.PulseAll(this);
            }
        }

        public bool Wait(int milliseconds)
        {
            lock(this)
            {
                return !this.pending || Monitor.Wait(this, milliseconds);
            }
        }
    }

    /// <summary>One vertex slot of the chunk's mesh buffer: four packed integers.</summary>
    private static readonly VertexLayout SlotLayout = new VertexLayout(Direction2.Position, ColorIndex.Int, 4, Permission.None);

    private readonly List<ITree> trees = new List<ITree>();
    private readonly Dictionary<LodSelector, ITree> bound = new Dictionary<LodSelector, ITree>();
    private readonly ArrayList<TerrainLayerBinding> bindings = new ArrayList<TerrainLayerBinding>(12);

    private TerrainChunk chunk;
    private IndexComposite indexSource;
    private ChildBroadcaster vertexSource;

    public readonly Fence TerrainFence = new Fence();
    public readonly Fence ObjectFence = new Fence();
    public readonly Fence UploadFence = new Fence();

    /// <summary>
    /// Makes the chunk's resources on a device: a vertex array with a slot for every vertex the
    /// mesh buffer can hand out, the attachment stream, and the index and vertex sinks, which join
    /// the chunk's mesh buffer streams.
    /// </summary>
    internal ChunkResources(TerrainChunk owner, IElementNode target)
    {
        this.chunk = owner;
        this.Layout = SlotLayout;
        this.Vertices = target.CreateVertexArray(SlotLayout, owner.Buffer.MaxVertices, ShapeFlags.Dynamic);
        this.AttachmentStream = new MemoryDataStream();
        this.indexSource = new IndexComposite();
        this.vertexSource = new ChildBroadcaster();
        owner.AddInstance(this);
    }

    public ResourceBase Vertices { get; private set; }

    public VertexLayout Layout { get; private set; }

    public MemoryDataStream AttachmentStream { get; private set; }

    public IBufferedCounter IndexSource
    {
        get { return this.indexSource; }
    }

    public IIndexedWriter VertexSource
    {
        get { return this.vertexSource; }
    }

    public IEnumerable<ITree> Trees
    {
        get { return this.trees; }
    }

    public override ValueKind Usage
    {
        get { return ValueKind.Ready; }
    }

    /// <summary>The vertex array's bytes; textures count in their own resources.</summary>
    public override long ByteSize
    {
        get { return this.Vertices != null ? this.Vertices.ByteSize : 0L; }
    }

    protected override string DebugName
    {
        get { return nameof(ChunkResources); }
    }

    /// <summary>
    /// Binds the tree of a texture slot's binding to a selector; the tree is kept for the usage
    /// statistics. A slot without a tree leaves the selector as it is.
    /// </summary>
    public void Bind(TerrainLayerBinding binding, LodSelector selector)
    {
        ITree tree = binding.Texture as ITree;

        if(tree == null)
        {
            return;
        }

        if(!this.trees.Contains(tree))
        {
            this.trees.Add(tree);
        }

        this.bound[selector] = tree;
        selector.Bind(tree, 0);
    }

    /// <summary>Adds a binding once; the tree of its texture is sampled from then on.</summary>
    public void AddBinding(TerrainLayerBinding binding)
    {
        if(this.bindings.Contains(binding))
        {
            return;
        }

        this.bindings.Add(binding);

        if(binding.Texture is ITree tree && !this.trees.Contains(tree))
        {
            this.trees.Add(tree);
        }
    }

    public void RemoveBinding(TerrainLayerBinding binding)
    {
        if(!this.bindings.Remove(binding))
        {
            return;
        }

        if(binding.Texture is ITree tree)
        {
            this.trees.Remove(tree);
        }
    }

    /// <summary>
    /// Drops the trees no selector or binding uses any more; true when something changed.
    /// </summary>
    public bool Update()
    {
        int count = this.trees.Count;

        this.trees.RemoveAll(tree => !this.bound.ContainsValue(tree) && !this.IsBound(tree));

        return count != this.trees.Count;
    }

    private bool IsBound(ITree tree)
    {
        for(int index = 0; index < this.bindings.Count; ++index)
        {
            if((object)this.bindings.GetAt(index).Texture == tree)
            {
                return true;
            }
        }

        return false;
    }

    protected override void ReleaseResources()
    {
        if(this.chunk != null)
        {
            this.chunk.RemoveInstance(this);
            this.chunk = null;
        }

        if(this.indexSource != null)
        {
            this.indexSource.Dispose();
            this.indexSource = null;
        }

        if(this.vertexSource != null)
        {
            this.vertexSource.Dispose();
            this.vertexSource = null;
        }

        if(this.Vertices != null)
        {
            this.Vertices.Dispose();
            this.Vertices = null;
        }

        this.bindings.Clear();
        this.trees.Clear();
        this.bound.Clear();
        base.ReleaseResources();
    }
}
