using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// The device resources of one terrain chunk: its vertices, the fences that order index, object
/// and upload work between frames, the attachment stream and the trees whose textures it binds.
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

    private readonly List<ITree> trees = new List<ITree>();
    private readonly Dictionary<LodSelector, ITree> bound = new Dictionary<LodSelector, ITree>();
    private readonly long byteSize;

    public readonly Fence TerrainFence = new Fence();
    public readonly Fence ObjectFence = new Fence();
    public readonly Fence UploadFence = new Fence();

    public ChunkResources(ResourceBase vertices, VertexLayout layout, MemoryDataStream attachmentStream, long byteSize)
    {
        this.Vertices = vertices;
        this.Layout = layout;
        this.AttachmentStream = attachmentStream;
        this.byteSize = byteSize;
    }

    public ResourceBase Vertices { get; private set; }

    public VertexLayout Layout { get; private set; }

    public MemoryDataStream AttachmentStream { get; private set; }

    public IEnumerable<ITree> Trees
    {
        get { return this.trees; }
    }

    public override ValueKind Usage
    {
        get { return ValueKind.Ready; }
    }

    public override long ByteSize
    {
        get { return this.byteSize; }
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

    /// <summary>
    /// Drops the trees no selector uses any more; true when something changed.
    /// </summary>
    public bool Update()
    {
        int count = this.trees.Count;

        this.trees.RemoveAll(tree => !this.bound.ContainsValue(tree));

        return count != this.trees.Count;
    }

    protected override void ReleaseResources()
    {
        this.trees.Clear();
        this.bound.Clear();
        this.Vertices = null;
        base.ReleaseResources();
    }
}
