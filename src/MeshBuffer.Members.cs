using System;

internal sealed partial class MeshBuffer
{
    private FaceAllocator mFaceAllocator;

    /// <summary>Undo steps since the last applied update; dropped when the buffer faults.</summary>
    private RollbackLog mRollbackLog = new RollbackLog();

    /// <summary>The vertex slots; one slot per face record written to the vertex stream.</summary>
    private FaceAllocator mVertexTable;

    private CommandBuffer mCommands;

    /// <summary>Four links per face slot.</summary>
    private int[] mFaceLinks;

    private int[] mFaceTypes;

    private int[] mFaceFlags;

    /// <summary>Four children per face slot; -2 marks a released child.</summary>
    private int[] mFaceNeighbours;

    /// <summary>Two parent links, a spare word and the state word (reference count and marks) per face slot.</summary>
    private int[] mFaceStates;

    private int[] mFaceScratch;

    private int[] mVertexIndices;

    private int mVertexIndexCount;

    /// <summary>Address and value pairs waiting for the vertex stream.</summary>
    private int[] mFaceWrites;

    private int mFaceWriteCount;

    private IIndexedWriter mVertexStream;

    private IBufferedCounter mIndexStream;

    private ThreadLock mUpdateLock;

    private ThreadLock mCommandLock;

    private int mUpdateDepth;

    private int mPendingUpdates;

    private int mUsedFaceCount;

    private int mVertexUpdates;

    private int mFaceUpdates;

    private int mQueuedVertexUpdates;

    private int mQueuedFaceUpdates;

    private int mVersion;

    private int mAppliedVersion;

    private int mPendingVersion;

    private int mBudget;

    private bool mAborted;

    private bool mFaulted;

    private NodeTreeBase[] mNodes;

    private IntHashTable mNodeIndex;

    private ArrayList<MeshBase> mNodeRegistry;

    private Deque<int> mChangedVertices;

    private Deque<int> mReleasedFaces;

    private CommandQueue mCurrentQueue;

    /// <summary>The submitted command queues, oldest first.</summary>
    private Deque<TaskItemResult<CommandQueue>> mQueueTasks;

    private IWorkBuilder<CommandQueue, CommandQueue> mExecutor;

    private TaskItem mPendingTask;

    private SimplePool<CommandQueue> mQueuePool;

    private Deque<MeshBase> mQueue;

    private Deque<MeshBase> mPendingMeshes;

    private ArrayList<MeshBase> mActiveMeshes;

    private ArrayList<MeshBase> mChanged;

    private IContext mOptions;

    private Triangulator3 mPool;

    private Mesh mMaterials;

    private int mDebugFlags;

    private int mWriteHead;

    private int mReadHead;

    private int mCommitHead;

    private bool mLruEnabled;

    /// <summary>
    /// A buffer of <paramref name="capacity"/> face slots. The streams may be null; the vertex
    /// table is the face allocator itself, since the vertex stream holds one record per face slot.
    /// </summary>
    public MeshBuffer(int capacity, IContext options, Triangulator3 pool, Mesh materials, IWorkBuilder<CommandQueue, CommandQueue> executor, IIndexedWriter vertexStream = null, IBufferedCounter indexStream = null)
    {
        mFaceAllocator = new FaceAllocator(capacity);
        mVertexTable = mFaceAllocator;
        // Links, children and the two parent links start empty (-1), so a fresh slot has no parent.
        mFaceLinks = NewSlots(capacity * 4, -1);
        mFaceNeighbours = NewSlots(capacity * 4, -1);
        mFaceStates = NewSlots(capacity * 4, -1);
        for (int i = 3; i < mFaceStates.Length; i += 4)
        {
            mFaceStates[i] = 0;
        }
        mFaceTypes = new int[capacity];
        mFaceFlags = new int[capacity];
        mVertexIndices = new int[0];
        mFaceWrites = new int[0];
        // One budget of command words (see RefreshBudget).
        mCommands = new CommandBuffer(32768);
        mBudget = 32768;
        mUpdateLock = new ThreadLock();
        mCommandLock = new ThreadLock();
        mNodes = new NodeTreeBase[0];
        mNodeRegistry = new ArrayList<MeshBase>();
        mChangedVertices = new Deque<int>();
        mReleasedFaces = new Deque<int>();
        mQueueTasks = new Deque<TaskItemResult<CommandQueue>>();
        // FlushPending keeps up to 32 queue tasks in flight.
        mQueuePool = new SimplePool<CommandQueue>(DefaultPoolPolicy<CommandQueue>.Instance, 32);
        mQueue = new Deque<MeshBase>();
        mPendingMeshes = new Deque<MeshBase>();
        mActiveMeshes = new ArrayList<MeshBase>();
        mChanged = new ArrayList<MeshBase>();
        mExecutor = executor;
        mOptions = options;
        mPool = pool;
        mMaterials = materials;
        mVertexStream = vertexStream;
        mIndexStream = indexStream;
    }

    private static int[] NewSlots(int length, int value)
    {
        int[] slots = new int[length];
        ArrayUtil.Fill(slots, value, -1);
        return slots;
    }

    /// <summary>
    /// Adds a tree to the buffer and its refinement queue; the counterpart of RemoveVertex. The
    /// node array is replaced, as there, so enumerations of the old array are not disturbed.
    /// </summary>
    internal void Attach(NodeTreeBase tree)
    {
        mCommandLock.Enter();
        try
        {
            NodeTreeBase[] nodes = mNodes;
            int index = ArrayUtil2<NodeTreeBase>.IndexOf(null, nodes, null);
            mNodes = new NodeTreeBase[index < 0 ? nodes.Length + 1 : nodes.Length];
            ArrayUtil2<NodeTreeBase>.Copy(nodes, 0, mNodes, 0, nodes.Length);
            if (index < 0)
            {
                index = nodes.Length;
            }
            mNodes[index] = tree;
            tree.BufferIndex = index;
            mNodeRegistry.Add(tree);
            tree.QueueIndex = mQueue.Length;
            mQueue.Enqueue(tree);
            mCommandLock.PulseAll();
        }
        finally
        {
            mCommandLock.Exit();
        }
    }

    /// <summary>Two parent links, a spare link and the state word per face slot; a tree's edge links.</summary>
    internal int[] FaceStates
    {
        get { return mFaceStates; }
    }

    /// <summary>Four children per face slot; a tree's edge children.</summary>
    internal int[] FaceNeighbours
    {
        get { return mFaceNeighbours; }
    }

    /// <summary>The applied face links, flags and data (the streamed copy), read through a mesh's face table.</summary>
    internal MeshTree CreateTree(int[] faces)
    {
        return new MeshTree(faces, mFaceLinks, mFaceFlags, mFaceTypes);
    }

    /// <summary>The face slots the buffer can hand out.</summary>
    internal int FaceCapacity
    {
        get { return mFaceTypes.Length; }
    }

    /// <summary>The lock that guards the command state and the refinement queue.</summary>
    public ThreadLock Sync
    {
        get { return mCommandLock; }
    }

    public bool Stopping
    {
        get { return !StateExtensions.IsStarted(this); }
    }

    /// <summary>Bit 0 fakes a refinement error; the other bits select what is traced.</summary>
    public int DebugFlags
    {
        get { return mDebugFlags; }
        set { mDebugFlags = value; }
    }

    public int WriteHead
    {
        get { return mWriteHead; }
        set { mWriteHead = value; }
    }

    public int ReadHead
    {
        get { return mReadHead; }
        set { mReadHead = value; }
    }

    public int CommitHead
    {
        get { return mCommitHead; }
        set { mCommitHead = value; }
    }

    public bool LruEnabled
    {
        get { return mLruEnabled; }
        set { mLruEnabled = value; }
    }

    /// <summary>The meshes waiting for refinement, in order.</summary>
    public Deque<MeshBase> Queue
    {
        get { return mQueue; }
    }

    public Deque<MeshBase> PendingMeshes
    {
        get { return mPendingMeshes; }
    }

    public ArrayList<MeshBase> ActiveMeshes
    {
        get { return mActiveMeshes; }
    }

    /// <summary>Meshes whose refinement diverged since the last update.</summary>
    public ArrayList<MeshBase> Changed
    {
        get { return mChanged; }
    }

    /// <summary>The committed commands not yet applied.</summary>
    public CommandBuffer Pending
    {
        get { return mCommands; }
    }

    public NodeTreeBase[] Trees
    {
        get { return mNodes; }
    }

    public IContext Options
    {
        get { return mOptions; }
    }

    public Triangulator3 Pool
    {
        get { return mPool; }
    }

    public Mesh Materials
    {
        get { return mMaterials; }
    }

    /// <summary>The face slot allocator.</summary>
    public FaceAllocator Vertices
    {
        get { return mFaceAllocator; }
    }

    internal int AllocateEdge(long key)
    {
        return AllocateFace(key);
    }

    internal void Retain(int face)
    {
        IncrementRef(face);
    }

    internal void Release(int face)
    {
        DecrementRef(face);
    }

    internal void Detach(MeshBase node)
    {
        RemoveVertex(node);
    }

    /// <summary>The face id (slot times four plus side) of the link from a slot to a vertex, or -1.</summary>
    internal int GetEdgeId(int slot, int vertex)
    {
        int face = slot << 2;
        for (int side = 0; side < 4; side++)
        {
            if (mFaceLinks[face | side] >> 2 == vertex)
            {
                return face | side;
            }
        }
        return -1;
    }

    internal bool IsTracing(int flags)
    {
        return (mDebugFlags & flags) != 0;
    }

    internal void TraceMesh(NodeTreeBase mesh)
    {
        Trace("mesh " + mesh.BufferIndex);
    }

    internal void TraceVertex(int vertex)
    {
        Trace("vertex " + vertex);
    }

    internal void TraceBaseEdge(int edge, int link2, int link3, int child0, int child1, int child2, int child3, int id, bool strong)
    {
        Trace("base-edge " + edge + " links " + link2 + " " + link3 + " children " + child0 + " " + child1 + " " + child2 + " " + child3 + " id " + id + (strong ? " strong" : ""));
    }

    internal void TraceConstraint(int tag, int edge, int vertex, int x, int y, int z, int flags)
    {
        Trace("constraint " + tag + " edge " + edge + " vertex " + vertex + " at " + x + " " + y + " " + z + " flags " + flags);
    }

    internal void TraceSplit(int edge, int q, int vertex, int features)
    {
        Trace("split " + edge + " " + q + " vertex " + vertex + " features " + features);
    }

    internal void TraceActivate(bool first, int edge, int a, int b)
    {
        Trace("activate " + edge + " " + a + " " + b + (first ? " first" : ""));
    }

    internal void TraceDeactivate(bool first, int edge, int a, int b)
    {
        Trace("deactivate " + edge + " " + a + " " + b + (first ? " first" : ""));
    }

    private static void Trace(string message)
    {
        Logger.Trace(DisposableBase.TypeTag, message);
    }
}
