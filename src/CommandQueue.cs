/// <summary>
/// Batches node commands and applies them to the mesh buffer's node trees.
/// </summary>
sealed partial class CommandQueue
{
    /// <summary>
    /// Holds six ints per command (tree index with mode, u, v, patternX, center, patternZ), so its
    /// 9216 slots fit 1536 commands, matching the 1536-entry per-tree buffers made in Configure.
    /// </summary>
    private readonly int[] commands;

    private int commandCount;

    private Edge[][] edges;

    private int[] strides;

    private int[] cursors;

    private ChannelIndex[] samples;

    public static readonly LogChannel ComputeChunkKernel = LogFactory.GetChannel("Solvedex.Terrain.Kernel.MeshBuffer_ComputeChunk");





    /// <summary>
    /// Replays the queued commands in order and expects Configure to have run first. A non-negative
    /// first int builds node (u, v) of that tree. A negative one n updates tree -2 - n, so -2 is
    /// tree 0 and -3 is tree 1, while -1 decodes to -1 and is skipped. Each applied command
    /// consumes its tree's next sample, and null or Removed trees consume none. commandCount is
    /// left as it is.
    /// </summary>
    internal void Dispatch()
    {
        ArrayUtil.Fill(cursors, 0, -1);

        int i = 0; bool fill; int index, u, v; Sample src; NodeTreeBase dst;

        while (i < commandCount)
        {
            if ((index = commands[i]) < 0)
            {
                index = -2 - index; fill = default;
            }

            else { fill = true; }

            u = commands[i + 1];
            v = commands[i + 2];
            i += 6;

            if (index >= 0)
            {
                if ((dst = trees[index]) != null)
                {
                    if (!dst.Removed)
                    {
                        int bufIndex = cursors[index]++;
                        src = samples[index].Fetch(bufIndex);

                        if (fill) { dst.BuildNode(u, v, src); }
                        else { dst.UpdateNode(u, v, src); }
                    }
                }
            }
        }

        // Drops the reference each non-null tree gained in Configure and wakes the threads waiting
        // on that tree's lock.
        foreach (NodeTreeBase tree in trees)
        {
            if (tree != null)
            {
                ThreadLock treeLock = tree.Lock;
                treeLock.Enter();
                try { tree.RefCount--; treeLock.PulseAll(); }
                finally { treeLock.Exit(); }
            }
        }
    }

    /// <summary>
    /// Reallocates the per-tree arrays only when buffer.Trees is a different array, and otherwise
    /// just resets the sample cursors. In both cases the queue is emptied and every non-null tree
    /// gains one reference, which Dispatch releases.
    /// </summary>
    internal void Configure(MeshBuffer buffer)
    {
        if (trees != buffer.Trees)
        {
            trees = buffer.Trees; edges = new Edge[trees.Length][];
            strides = new int[trees.Length]; samples = new ChannelIndex[trees.Length];
            cursors = new int[trees.Length];

            for (int i = 0; i < trees.Length; ++i)
            {
                NodeTreeBase src_i; if ((src_i = trees[i]) != null)
                {
                    edges[i] = new Edge[1536];
                    strides[i] = LayerSet.ScaleForCount(src_i.Canvas.Count);
                    samples[i] = new ChannelIndex(1536, src_i.Canvas.Options);
                }
            }
        }

        else
        {
            ArrayUtil.Fill(cursors, 0, -1);
        }

        commandCount = default;
        foreach (NodeTreeBase j in trees) { if (j != null) { j.RefCount++; } }
    }

    internal bool EnqueueCommand(
      int index, int u, int v, int patternX, int center, int patternZ)
    {
        commands[commandCount++] = index;
        commands[commandCount++] = u;
        commands[commandCount++] = v;
        commands[commandCount++] = patternX;
        commands[commandCount++] = center;
        commands[commandCount++] = patternZ;

        // Returns true once the 1536th command fills the array, and only Configure resets
        // commandCount.
        return commandCount == commands.Length;
    }

    [Constructor]
    public CommandQueue() { commands = new int[9216]; }
}
