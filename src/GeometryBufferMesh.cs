internal sealed partial class
MeshBuffer
:   DisposableBase
,   IAllocator
,   IBufferView
,   CacheObject
{

    #region Public Properties

    /// <summary>
    /// Counts the entries in mVertexTable. WriteAllFaces uses this same count as the number of face
    /// slots it rewrites, and each slot has four link sides.
    /// </summary>
    [Indexed]
    public int VertexCount
    {
        get => mVertexTable.Count;
    }

    /// <summary>
    /// Sum of UpdateCount over all non-null nodes. Only Update recomputes it, each time it takes
    /// the exclusive mark, so reads between calls see the last snapshot.
    /// </summary>
    public int PendingUpdates
    {
        get => mPendingUpdates;
    }

    /// <summary>
    /// Total footprint, summed from ArrayUtil.SizeOf over the allocator, the command buffer and the
    /// per-face and vertex tables. It has no state of its own and follows their current sizes.
    /// </summary>
    [Indexed]
    public long ByteSize
    {
        get => ArrayUtil.SizeOf(mFaceAllocator)
            + ArrayUtil.SizeOf(mCommands)
            + ArrayUtil.SizeOf(mFaceLinks)
            + ArrayUtil.SizeOf(mFaceTypes)
            + ArrayUtil.SizeOf(mFaceFlags)
            + ArrayUtil.SizeOf(mVertexTable)
            + ArrayUtil.SizeOf(mFaceNeighbours)
            + ArrayUtil.SizeOf(mFaceStates);
    }

    [Indexed]
    public IIndexedWriter VertexStream
    {
        get => mVertexStream;
    }

    [Indexed]
    public IBufferedCounter IndexStream
    {
        get => mIndexStream;
    }
    #endregion

    #region Update Operations

    /// <summary>
    /// Shared entry. It waits in 50 ms steps while mUpdateDepth is negative, which marks an
    /// exclusive hold by Update or Flush, then counts one more shared holder. Every Enter needs a
    /// matching Exit, or TryBeginExclusive with wait set keeps waiting.
    /// </summary>
    public void Enter()
    {
        mUpdateLock.Enter();
        try
        {
            while(mUpdateDepth < 0)
            {
                mUpdateLock.Wait(50);
            }
            mUpdateDepth++;
        }
        finally
        {
            mUpdateLock.Exit();
        }
    }

    /// <summary>
    /// Drops one shared holder. A call made while the depth is zero or negative does nothing. Only
    /// the last holder out wakes waiters, since only then can an exclusive hold begin.
    /// </summary>
    public void Exit()
    {
        mUpdateLock.Enter();
        try
        {
            if(mUpdateDepth <= 0)
            {
                return;
            }
            if(--mUpdateDepth == 0)
            {
                mUpdateLock.PulseAll();
            }
        }
        finally
        {
            mUpdateLock.Exit();
        }
    }

    /// <summary>
    /// Applies pending data updates to the mesh buffer.
    /// </summary>
    /// <returns>
    /// -1 to indicate that an update could not be applied; 0 to indicate that no update was applied;
    /// 1 to indicate that an update was applied.
    /// </returns>
    public int Update(bool wait = false)
    {
        // Once the fault branch below has set mAborted, every later call returns -1 here.
        if(mAborted)
        {
            return -1;
        }
        int remaining;
        int vertexUpdates;
        int faceUpdates;
        int version;
        // Works in two phases. First, under both locks, it snapshots the counters and detects an
        // empty queue. Then, with mCommandLock released but the exclusive mark still set, it
        // replays the command buffer into the face and vertex tables.
        mUpdateLock.Enter();
        try
        {
            // Without wait, any shared holder makes Update return 0 at once. With wait, it polls
            // until the shared holders leave.
            if(!TryBeginExclusive(wait))
            {
                return 0;
            }
            mCommandLock.Enter();
            try
            {
                // A fault, or a pending task still running, puts the buffer into the aborted
                // state. The task is dropped, the rollback log discarded, node pending counts
                // zeroed and RefreshBudget run to fold in queued counters. The method still
                // finishes the steps below and reports -1, unless a count check returns 0 first.
                if(mFaulted || (mPendingTask != null && !mPendingTask.IsCompleted))
                {
                    mFaulted = true;
                    if(mPendingTask != null)
                    {
                        mPendingTask.Dispose();
                        mPendingTask = null;
                    }
                    mRollbackLog.Discard(true);
                    foreach(NodeTreeBase node in mNodes)
                    {
                        if(node != null)
                        {
                            node.PendingCount = 0;
                        }
                    }
                    RefreshBudget();
                    mAborted = true;
                }
                mUsedFaceCount = mFaceAllocator.UsedCount;
                mPendingUpdates = 0;
                if(mNodes != null)
                {
                    foreach(NodeTreeBase node in mNodes)
                    {
                        if(node != null)
                        {
                            mPendingUpdates += node.UpdateCount;
                        }
                    }
                }
                if(mNodes != null)
                {
                    foreach(NodeTreeBase node in mNodes)
                    {
                        if(node != null)
                        {
                            node.CommitSnapshot();
                        }
                    }
                }
                // The counters are read and zeroed together under mCommandLock, so the replay
                // checks its work against exactly the updates RefreshBudget had folded in by now.
                // Example: one QueueVertexWrite adds 6 face updates, so 12 ints are expected in
                // mFaceWrites.
                remaining = mCommands.Available;
                vertexUpdates = mVertexUpdates;
                mVertexUpdates = 0;
                faceUpdates = mFaceUpdates;
                mFaceUpdates = 0;
                version = mVersion;
                // With nothing to replay, the exclusive mark is dropped here and the captured
                // version is published at once. Waiters on mCommandLock are woken to see it.
                if(remaining == 0)
                {
                    EndExclusive();
                    mAppliedVersion = version;
                    mCommandLock.PulseAll();
                    return (mFaulted) ? -1 : 0;
                }
            }
            finally
            {
                mCommandLock.Exit();
            }
        }
        finally
        {
            mUpdateLock.Exit();
        }

        // Pushes out the face writes and vertex indices left from the previous round before the
        // buffers are reused. Because mUpdateDepth is still -1, Flush treats the hold as already
        // taken and leaves it in place.
        Flush(true, true);
        // Saved so that Flush can publish this version as applied only after the changed vertex
        // indices have been written.
        mPendingVersion = version;
        mVertexIndices = ArrayUtil2<int>.EnsureCapacity(mVertexIndices, 0, vertexUpdates);
        // Each face update becomes one pair of ints in mFaceWrites, an address and a value, hence
        // twice the count.
        mFaceWrites = ArrayUtil2<int>.EnsureCapacity(mFaceWrites, 0, faceUpdates * 2);
        mUpdateLock.Enter();
        try
        {
            // Each record starts with a command code, followed by a fixed number of ints written
            // by the matching Queue method. remaining is reduced by the whole record length, code
            // included. Reading any record with the wrong length would misalign every later one.
            while(remaining > 0)
            {
                int command = mCommands.Read();
                MeshBase node;
                switch(command)
                {
                    // Code 1, from QueueVertexAttribute, carries a node index, a type and a style.
                    // A negative type leaves AppliedType unchanged.
                    case 1:
                    {
                        node = mNodes[mCommands.Read()];
                        int type = mCommands.Read();
                        int style = mCommands.Read();
                        if(node != null)
                        {
                            if(type >= 0)
                            {
                                node.AppliedType = type;
                            }
                            node.AppliedStyle = (LineStyle)style;
                        }
                        remaining -= 4;
                        break;
                    }
                    // Code 2, from QueueVertexSnapshot, carries a node index and 30 attribute
                    // values. The values are still read when the node slot is null, which keeps
                    // the stream aligned.
                    case 2:
                    {
                        node = mNodes[mCommands.Read()];
                        if(node == null)
                        {
                            for(int l = 0; l < 30; l++)
                            {
                                mCommands.Read();
                            }
                        }
                        else
                        {
                            for(int l = 0; l < 30; l++)
                            {
                                node.AppliedAttributes[l] = mCommands.Read();
                            }
                            node.HasAttributes = true;
                        }
                        remaining -= 32;
                        break;
                    }
                    // Codes 3 and 4, from QueueFaceLink, clear the link back to face from the two
                    // given neighbours (sides 0 and 3 for front, 2 and 1 otherwise) and queue
                    // face's slot for release. A negative neighbour is skipped, matching
                    // QueueFaceLink's count. Example: face 20 puts slot 5 on mReleasedFaces.
                    case 3:
                    {
                        int face = mCommands.Read();
                        int link;
                        if((link = mCommands.Read()) >= 0)
                        {
                            SetFaceLink(link, 0, -1);
                        }
                        if((link = mCommands.Read()) >= 0)
                        {
                            SetFaceLink(link, 3, -1);
                        }
                        mReleasedFaces.Enqueue(face >> 2);
                        remaining -= 4;
                        break;
                    }
                    case 4:
                    {
                        int face = mCommands.Read();
                        int link;
                        if((link = mCommands.Read()) >= 0)
                        {
                            SetFaceLink(link, 2, -1);
                        }
                        if((link = mCommands.Read()) >= 0)
                        {
                            SetFaceLink(link, 1, -1);
                        }
                        mReleasedFaces.Enqueue(face >> 2);
                        remaining -= 4;
                        break;
                    }
                    // Code 5, from QueueVertexWrite, sets flags and data and clears all four
                    // links, which is six face updates as QueueVertexWrite counted.
                    case 5:
                    {
                        int face = mCommands.Read();
                        int slot = face >> 2;
                        SetFaceFlags(slot, mCommands.Read());
                        SetFaceData(slot, mCommands.Read());
                        SetFaceLink(face, 0, -1);
                        SetFaceLink(face, 1, -1);
                        SetFaceLink(face, 2, -1);
                        SetFaceLink(face, 3, -1);
                        remaining -= 4;
                        break;
                    }
                    // Code 6, from QueueFullVertex, works like code 5 but with four explicit link
                    // targets, so the record is eight ints long.
                    case 6:
                    {
                        int face = mCommands.Read();
                        int slot = face >> 2;
                        SetFaceFlags(slot, mCommands.Read());
                        SetFaceData(slot, mCommands.Read());
                        SetFaceLink(face, 0, mCommands.Read());
                        SetFaceLink(face, 1, mCommands.Read());
                        SetFaceLink(face, 2, mCommands.Read());
                        SetFaceLink(face, 3, mCommands.Read());
                        remaining -= 8;
                        break;
                    }
                    // Codes 7 and 8, from QueueFaceUpdate, point the given neighbours' sides at
                    // face, using the same side pairs as codes 3 and 4.
                    case 7:
                    {
                        int face = mCommands.Read();
                        int first = mCommands.Read();
                        int second = mCommands.Read();
                        if(first >= 0)
                        {
                            SetFaceLink(first, 0, face);
                        }
                        if(second >= 0)
                        {
                            SetFaceLink(second, 3, face);
                        }
                        remaining -= 4;
                        break;
                    }
                    case 8:
                    {
                        int face = mCommands.Read();
                        int first = mCommands.Read();
                        int second = mCommands.Read();
                        if(first >= 0)
                        {
                            SetFaceLink(first, 2, face);
                        }
                        if(second >= 0)
                        {
                            SetFaceLink(second, 1, face);
                        }
                        remaining -= 4;
                        break;
                    }
                    // Code 9, from QueueRemove, records a vertex index for Flush to sort and
                    // write.
                    case 9:
                    {
                        int vertex = mCommands.Read();
                        mVertexIndices[mVertexIndexCount++] = vertex;
                        remaining -= 2;
                        break;
                    }
                    default:
                    {
                        TinmanException.ReportUnknownItem("MeshBuffer.MeshUpdate", "MeshBufferCommand", command);
                        break;
                    }
                }
            }
            // The exclusive mark ends before the checks, so a failed check still lets shared
            // callers enter.
            EndExclusive();
            // The replay must produce exactly the counts captured earlier. A mismatch means the
            // records and counters disagree, and the method reports it and returns 0.
            if(vertexUpdates != mVertexIndexCount)
            {
                TinmanException.Report("MeshBuffer.MeshUpdate", "Bad vertex updates!");
                return 0;
            }
            if(faceUpdates * 2 != mFaceWriteCount)
            {
                TinmanException.Report("MeshBuffer.MeshUpdate", "Bad structure updates!");
                return 0;
            }
            // After a fault, the results are pushed out and both queues drained for
            // ClearDirtyFlags at once, and the command buffer is not reset.
            if(mFaulted)
            {
                Flush(true, true);
                ClearDirtyFlags();
                return -1;
            }
            mCommandLock.Enter();
            try
            {
                // Resetting under mCommandLock frees the command buffer for producers.
                // RefreshBudget waits on this lock for FreeSpace to grow.
                mCommands.Reset();
                // When vertex indices are pending, Flush publishes the version later, once they
                // have reached the index stream.
                if(mVertexIndexCount == 0)
                {
                    mAppliedVersion = version;
                }
                mCommandLock.PulseAll();
            }
            finally
            {
                mCommandLock.Exit();
            }
            return 1;
        }
        finally
        {
            mUpdateLock.Exit();
        }
    }

    /// <summary>
    /// Writes the results of the last replay to the two output streams and returns the bytes
    /// written to the vertex stream, at four bytes per int. Each stream is used only while it
    /// exists and its ReadCount is not negative.
    /// </summary>
    public long Flush(bool indices = true, bool vertices = true)
    {
        long written = 0L;
        int count;
        if(vertices)
        {
            IIndexedWriter stream;
            if((stream = mVertexStream) != null && (count = stream.ReadCount()) >= 0)
            {
                stream.Enter();
                try
                {
                    // A ReadCount of zero asks for a complete rewrite, so every face slot is sent
                    // instead of only the pending pairs.
                    if(count == 0)
                    {
                        mUpdateLock.Enter();
                        try
                        {
                            // A negative depth means the caller, such as Update, already holds the
                            // exclusive mark. Ending the mark here would drop the caller's hold
                            // early.
                            bool held = mUpdateDepth < 0;
                            if(!held)
                            {
                                TryBeginExclusive(true);
                            }
                            written += WriteAllFaces(stream);
                            if(!held)
                            {
                                EndExclusive();
                            }
                        }
                        finally
                        {
                            mUpdateLock.Exit();
                        }
                    }
                    else if(mFaceWriteCount > 0)
                    {
                        stream.WriteIndices(mFaceWrites, mFaceWriteCount);
                        written += mFaceWriteCount * 4;
                        mFaceWriteCount = 0;
                    }
                }
                finally
                {
                    stream.Exit();
                }
            }
            else
            {
                // Without a usable vertex stream, the pending face writes are discarded rather
                // than kept.
                mFaceWriteCount = 0;
            }
        }
        if(indices)
        {
            IBufferedCounter counter;
            if((counter = mIndexStream) != null && (count = counter.ReadCount()) >= 0)
            {
                counter.Enter();
                try
                {
                    // When the index stream's count is zero, it is only flushed. The pending
                    // vertex indices are not sent to it, but they are still queued below and then
                    // cleared.
                    if(count == 0)
                    {
                        counter.Flush();
                    }
                    else if(mVertexIndexCount > 0)
                    {
                        // Indices are sorted ascending before writing; duplicates are kept.
                        Sort(mVertexIndices, 0, mVertexIndexCount - 1);
                        counter.WriteIndices(mVertexIndices, mVertexIndexCount);
                    }
                }
                finally
                {
                    counter.Exit();
                }
            }
            // Written vertices are queued for ClearDirtyFlags. Only now is the version captured by
            // Update published as applied, waking threads that wait on mCommandLock.
            if(mVertexIndexCount > 0)
            {
                mUpdateLock.Enter();
                try
                {
                    for(int i = 0; i < mVertexIndexCount; i++)
                    {
                        mChangedVertices.Enqueue(mVertexIndices[i]);
                    }
                }
                finally
                {
                    mUpdateLock.Exit();
                }
                mCommandLock.Enter();
                try
                {
                    mAppliedVersion = mPendingVersion;
                    mCommandLock.PulseAll();
                }
                finally
                {
                    mCommandLock.Exit();
                }
            }
            mVertexIndexCount = 0;
        }
        return written;
    }
    #endregion

    #region Protected Method Overrides

    /// <summary>
    /// Nodes are detached first, while the locks, streams and command buffer that RemoveVertex and
    /// Update use still exist. The foreach keeps walking the array it started with even though
    /// RemoveVertex swaps mNodes for a copy. Only the disposable members are disposed; the rest are
    /// released by clearing their references.
    /// </summary>
    protected override void ReleaseResources()
    {
        if(mNodes != null)
        {
            foreach(NodeTreeBase node in mNodes)
            {
                if(node != null)
                {
                    RemoveVertex(node);
                }
            }
        }

        if(mIndexStream != null)
        {
            mIndexStream.Dispose();
            mIndexStream = null;
        }

        if(mVertexStream != null)
        {
            mVertexStream.Dispose();
            mVertexStream = null;
        }

        if(mPendingTask != null)
        {
            mPendingTask.Dispose();
            mPendingTask = null;
        }

        if(mRollbackLog != null)
        {
            mRollbackLog.Dispose();
            mRollbackLog = null;
        }

        if(mNodes != null)
        {
            DisposableHelper<NodeTreeBase>.DisposeArray(mNodes);
            mNodes = null;
        }

        if(mUpdateLock != null)
        {
            mUpdateLock.Dispose();
            mUpdateLock = null;
        }

        mChangedVertices = null;
        mReleasedFaces = null;
        mQueueTasks = null;
        mExecutor = null;
        mCurrentQueue = null;
        mQueuePool = null;
        mFaceAllocator = null;
        mCommands = null;
        mNodeIndex = null;
        mNodeRegistry = null;
        mFaceWrites = null;
        mCommandLock = null;
        mFaceLinks = null;
        mFaceTypes = null;
        mFaceFlags = null;
        mFaceScratch = null;
        mVertexTable = null;
        mVertexIndices = null;
        mFaceNeighbours = null;
        mFaceStates = null;

        base.ReleaseResources();
    }
    #endregion

    #region Private Static Methods
    /// <summary>
    /// Sorts values[low..high] in place in ascending order, both ends inclusive. Ranges of 24 or
    /// fewer elements use insertion sort. Larger ranges use a quicksort whose pivot is the median
    /// of the first, middle and last values; it recurses into the smaller part and loops on the
    /// larger, keeping recursion depth logarithmic.
    /// </summary>
    private static void Sort(int[] values, int low, int high)
    {
        while(true)
        {
            int mid;
            int i;
            int j;
            int temp;
            int pivot;
            if(high - low < 24)
            {
                for(int k = low + 1; k <= high; k++)
                {
                    int m = k;
                    pivot = values[m];
                    while(m > 0 && pivot < (temp = values[m - 1]))
                    {
                        values[m--] = temp;
                    }
                    values[m] = pivot;
                }
                return;
            }
            // Example: values 9, 3 and 5 at low, mid and high end up as 3 at low, 5 at mid and 9
            // at high, and 5 becomes the pivot.
            temp = values[low];
            if(temp > (pivot = values[high]))
            {
                values[low] = pivot;
                values[high] = temp;
            }
            mid = (low + high) >> 1;
            temp = values[low];
            if(temp > (pivot = values[mid]))
            {
                values[low] = pivot;
                values[mid] = temp;
            }
            temp = values[high];
            if((pivot = values[mid]) > temp)
            {
                values[high] = pivot;
                values[mid] = pivot = temp;
            }
            i = low;
            j = high;
            // Because of the median-of-three placement, values[low] is no greater than the pivot
            // and values[high] no smaller, so both scans stop inside the range.
            do
            {
                while(values[i] < pivot)
                {
                    i++;
                }
                while(values[j] > pivot)
                {
                    j--;
                }
                if(i >= j)
                {
                    break;
                }
                temp = values[i];
                values[i++] = values[j];
                values[j--] = temp;
            }
            while(i <= j);
            if(i - low < high - j)
            {
                if(i > low)
                {
                    Sort(values, low, i - 1);
                }
                low = j + 1;
            }
            else
            {
                if(j < high)
                {
                    Sort(values, j + 1, high);
                }
                high = i - 1;
            }
        }
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// Reserves amount from the command buffer budget. When it doesn't fit, RefreshBudget commits
    /// the queued commands and blocks until the buffer has 32768 free again. A false result means
    /// the buffer stopped while waiting.
    /// </summary>
    internal bool TakeBudget(int amount)
    {
        if(amount > mBudget)
        {
            mCommandLock.Enter();
            try
            {
                if(!RefreshBudget())
                {
                    return false;
                }
            }
            finally
            {
                mCommandLock.Exit();
            }
        }
        mBudget -= amount;
        return true;
    }

    /// <summary>
    /// Each Queue method appends one record in the layout Update reads back. Changing a layout
    /// means changing the matching case and its remaining count with it.
    /// </summary>
    internal void QueueVertexAttribute(MeshBase node, LineStyle style, int type)
    {
        mCommands.Write(1);
        mCommands.Write(node.BufferIndex);
        mCommands.Write(type);
        mCommands.Write((int)style);
    }

    internal void QueueVertexSnapshot(MeshBase node)
    {
        mCommands.Write(2);
        mCommands.Write(node.BufferIndex);
        for(int i = 0; i < 30; i++)
        {
            mCommands.Write(node.Attributes[i]);
        }
    }

    /// <summary>
    /// Front links use code 3 and back links code 4. Each non-negative neighbour adds one face
    /// update, the same pair SetFaceLink writes during the replay.
    /// </summary>
    internal void QueueFaceLink(bool front, int face, int first, int second)
    {
        mCommands.Write((front) ? 3 : 4);
        mCommands.Write(face);
        mCommands.Write(first);
        mCommands.Write(second);
        if(first >= 0)
        {
            mQueuedFaceUpdates++;
        }
        if(second >= 0)
        {
            mQueuedFaceUpdates++;
        }
    }

    /// <summary>
    /// Bits 28 to 30 of flags are cleared, the other bits kept, and level is shifted to bit 29 and
    /// up. Example: flags 5 with level 1 gives 5 | 0x20000000. Counts six face updates: four links,
    /// flags and data.
    /// </summary>
    internal void QueueVertexWrite(int face, int flags, int data, int level)
    {
        mCommands.Write(5);
        mCommands.Write(face);
        mCommands.Write(flags & -1879048193 | level << 29);
        mCommands.Write(data);
        mQueuedFaceUpdates += 6;
    }

    /// <summary>
    /// Unlike QueueVertexWrite, flags and data are shifted right by two before packing, and marked
    /// sets bit 28.
    /// </summary>
    internal void QueueFullVertex(int face, int flags, int data, int link0, int link1, int link2, int link3, int level, bool marked)
    {
        mCommands.Write(6);
        mCommands.Write(face);
        mCommands.Write(flags >> 2 & -1879048193 | level << 29 | ((marked) ? 268435456 : 0));
        mCommands.Write(data >> 2);
        mCommands.Write(link0);
        mCommands.Write(link1);
        mCommands.Write(link2);
        mCommands.Write(link3);
        mQueuedFaceUpdates += 6;
    }

    /// <summary>
    /// Same layout as QueueFaceLink, under codes 7 and 8, with the same count of one face update
    /// per non-negative neighbour.
    /// </summary>
    internal void QueueFaceUpdate(bool front, int face, int first, int second)
    {
        mCommands.Write((front) ? 7 : 8);
        mCommands.Write(face);
        mCommands.Write(first);
        mCommands.Write(second);
        if(first >= 0)
        {
            mQueuedFaceUpdates++;
        }
        if(second >= 0)
        {
            mQueuedFaceUpdates++;
        }
    }

    /// <summary>
    /// Hands a face command to the open CommandQueue, taking one from mQueuePool when none is open.
    /// A queue built against an older mNodes array is submitted first. Faces above level 4 are
    /// encoded as -2 - face, so face 8 becomes -10 and always falls below -1. When EnqueueCommand
    /// returns true, the queue is submitted at once.
    /// </summary>
    internal void LinkFace(int face, int flags, int data, int first, int second, int third, int level)
    {
        if(mCurrentQueue != null && mCurrentQueue.Nodes != mNodes)
        {
            FlushPending(0);
        }
        if(mCurrentQueue == null)
        {
            // While IsStarted is false, no queue is opened and the command is dropped.
            if(!StateExtensions.IsStarted(this))
            {
                return;
            }
            mCurrentQueue = mQueuePool.Take();
            mCommandLock.Enter();
            try
            {
                mCurrentQueue.Configure(this);
                RefreshBudget();
            }
            finally
            {
                mCommandLock.Exit();
            }
        }
        if(mCurrentQueue.EnqueueCommand((level <= 4) ? face : (-2 - face), flags, data | level << 29, first, second, third))
        {
            FlushPending(0);
        }
    }

    /// <summary>
    /// Counts one vertex update, matching the one index that the code 9 replay stores.
    /// </summary>
    internal void QueueRemove(int vertex)
    {
        mCommands.Write(9);
        mCommands.Write(vertex);
        mQueuedVertexUpdates++;
    }

    internal int FindSlot(int face, int side)
    {
        return NodeParentLookup.Find(mFaceNeighbours, face, side);
    }

    /// <summary>
    /// Submits the open queue, if any, to mExecutor, then collects finished tasks in submission
    /// order. A limit of 0 only submits, and a positive limit collects at most that many. A
    /// negative limit collects all, but stops early once 32 or fewer remain and the oldest isn't
    /// done. A failed task is logged, sets mFaulted and isn't counted. Returns the number
    /// dispatched.
    /// </summary>
    internal int FlushPending(int limit = 0)
    {
        int result = 0;
        CommandQueue queue = mCurrentQueue;
        mCurrentQueue = null;
        if(queue != null)
        {
            mQueueTasks.Enqueue(mExecutor.Submit(queue, null, null, null));
        }
        if(limit != 0)
        {
            int count = mQueueTasks.Length;
            if(limit > 0)
            {
                count = MathUtil.Min(count, limit);
            }
            while(count-- > 0)
            {
                if(limit < 0 && mQueueTasks.Length <= 32 && !mQueueTasks.Peek().Wait(0))
                {
                    break;
                }
                CommandQueue completed;
                try
                {
                    completed = mQueueTasks.Dequeue().GetResult(true);
                }
                catch(TaskFailedException exception)
                {
                    if(Logger.IsEnabled(DisposableBase.TypeTag))
                    {
                        IReadOnlyList<ErrorInfo> causes = exception.Info.Causes;
                        for(int i = 0; i < causes.Length; i++)
                        {
                            Logger.Write(DisposableBase.TypeTag, causes.GetAt(i));
                        }
                    }
                    mFaulted = true;
                    continue;
                }
                completed.Dispatch();
                result++;
                mQueuePool.Return(completed);
            }
        }
        return result;
    }

    /// <summary>
    /// Detaches the node and waits, running Update itself between 50 ms waits, until its
    /// BufferIndex is negative and no pending work remains. It gives up when the buffer stops or
    /// Update returns -1. A node whose BufferIndex is already negative is left as it is.
    /// </summary>
    internal void RemoveVertex(MeshBase node)
    {
        mCommandLock.Enter();
        try
        {
            int index;
            if((index = node.BufferIndex) < 0)
            {
                return;
            }
            node.Detached = true;
            node.Reset();
            mCommandLock.PulseAll();
            while(node.BufferIndex >= 0 || node.PendingCount > 0)
            {
                if(!StateExtensions.IsStarted(this) || Update(true) < 0)
                {
                    break;
                }
                mCommandLock.Wait(50);
            }
            mNodeRegistry.Remove(node);
            // mNodes is replaced by a copy with the slot set to null, rather than edited in place.
            // Code already walking the old array is unaffected, and LinkFace sees a new reference
            // to compare with mCurrentQueue.Nodes.
            NodeTreeBase[] nodes = mNodes;
            mNodes = new NodeTreeBase[mNodes.Length];
            ArrayUtil2<NodeTreeBase>.Copy(nodes, 0, mNodes, 0, nodes.Length);
            mNodes[index] = null;
        }
        finally
        {
            mCommandLock.Exit();
        }
    }

    /// <summary>
    /// Once no shared holders remain, sets mUpdateDepth to -1; callers hold mUpdateLock. The mark
    /// keeps Enter waiting after mUpdateLock is released, until EndExclusive resets the depth to 0.
    /// </summary>
    private bool TryBeginExclusive(bool wait)
    {
        while(mUpdateDepth > 0)
        {
            if(!wait)
            {
                return false;
            }
            mUpdateLock.Wait(50);
        }
        mUpdateDepth = -1;
        return true;
    }

    private void EndExclusive()
    {
        mUpdateDepth = 0;
        mUpdateLock.PulseAll();
    }

    /// <summary>
    /// A face index packs a slot and a side as slot * 4 + side. This updates mFaceLinks and records
    /// a pair: address slot * 6 + side, then the target's slot. Example: face 12, side 2, target 20
    /// sets mFaceLinks[14] = 20 and writes 20, 5. A target of -1 stays -1 after the shift.
    /// </summary>
    private void SetFaceLink(int face, int side, int target)
    {
        mFaceLinks[face | side] = target;
        mFaceWrites[mFaceWriteCount++] = (face >> 2) * 6 + side;
        mFaceWrites[mFaceWriteCount++] = target >> 2;
    }

    /// <summary>
    /// Address slot * 6 + 5 holds data and slot * 6 + 4 holds flags, completing the six fields per
    /// slot.
    /// </summary>
    private void SetFaceData(int slot, int value)
    {
        mFaceTypes[slot] = value;
        mFaceWrites[mFaceWriteCount++] = slot * 6 + 5;
        mFaceWrites[mFaceWriteCount++] = value;
    }

    private void SetFaceFlags(int slot, int value)
    {
        mFaceFlags[slot] = value;
        mFaceWrites[mFaceWriteCount++] = slot * 6 + 4;
        mFaceWrites[mFaceWriteCount++] = value;
    }

    /// <summary>
    /// Rebuilds the whole stream. For each of VertexCount slots it emits six pairs (12 ints), and
    /// it writes the buffer out whenever the next slot wouldn't fit. Pending incremental pairs are
    /// dropped first, since the full rewrite carries the current table values. Returns the bytes
    /// written.
    /// </summary>
    private long WriteAllFaces(IIndexedWriter stream)
    {
        long written = 0L;
        int count = VertexCount;
        mFaceWriteCount = 0;
        for(int i = 0; i < count; i++)
        {
            if(mFaceWriteCount + 12 > mFaceWrites.Length)
            {
                stream.WriteIndices(mFaceWrites, mFaceWriteCount);
                written += mFaceWriteCount * 4;
                mFaceWriteCount = 0;
            }
            int face = i << 2;
            for(int j = 0; j < 4; j++)
            {
                SetFaceLink(face, j, mFaceLinks[face | j]);
            }
            SetFaceFlags(i, mFaceFlags[i]);
            SetFaceData(i, mFaceTypes[i]);
        }
        stream.WriteIndices(mFaceWrites, mFaceWriteCount);
        written += mFaceWriteCount * 4;
        mFaceWriteCount = 0;
        return written;
    }

    /// <summary>
    /// Folds the queued counters into the totals Update checks and clears node dirty state. When
    /// any budget was used, it commits the written commands, wakes Update and waits in 50 ms steps
    /// until 32768 ints are free, then restores the budget. Callers hold mCommandLock. Returns
    /// false if the buffer stops while waiting.
    /// </summary>
    internal bool RefreshBudget()
    {
        mVertexUpdates += mQueuedVertexUpdates;
        mQueuedVertexUpdates = 0;
        mFaceUpdates += mQueuedFaceUpdates;
        mQueuedFaceUpdates = 0;
        if(mNodes != null)
        {
            foreach(NodeTreeBase node in mNodes)
            {
                if(node != null)
                {
                    node.ClearDirty();
                }
            }
        }
        if(mBudget != 32768)
        {
            mCommands.Commit();
            mCommandLock.PulseAll();
            while(mCommands.FreeSpace < 32768)
            {
                mCommandLock.Wait(50);
                if(!StateExtensions.IsStarted(this))
                {
                    return false;
                }
            }
            mBudget = 32768;
        }
        return true;
    }

    /// <summary>
    /// Drains only the entries present on entry from both queues. For a changed vertex it tests bit
    /// 4 of state word 3, and for a released face bit 30. Each set bit is cleared and one reference
    /// dropped, which frees the slot if that was the last one. Returns whether any reference was
    /// dropped.
    /// </summary>
    internal bool ClearDirtyFlags()
    {
        bool result = false;
        mUpdateLock.Enter();
        try
        {
            int count = mChangedVertices.Count;
            while(count-- > 0)
            {
                int face = mChangedVertices.Dequeue() << 2;
                if((mFaceStates[face | 3] & 16) != 0)
                {
                    mFaceStates[face | 3] &= -17;
                    DecrementRef(face);
                    result = true;
                }
            }
            count = mReleasedFaces.Count;
            while(count-- > 0)
            {
                int face = mReleasedFaces.Dequeue() << 2;
                if((mFaceStates[face | 3] & 1073741824) != 0)
                {
                    mFaceStates[face | 3] &= -1073741825;
                    DecrementRef(face);
                    result = true;
                }
            }
        }
        finally
        {
            mUpdateLock.Exit();
        }
        return result;
    }

    /// <summary>
    /// State words 0 and 1 hold up to two parents. Each is cleared to -1, and the parent's
    /// neighbour entry pointing back (side 0, else 2, for the first; side 3, else 1, for the
    /// second) is set to -2. The parent then loses one reference.
    /// </summary>
    private void UnlinkFace(int face)
    {
        int parent;
        if((parent = mFaceStates[face | 0]) >= 0)
        {
            mFaceStates[face | 0] = -1;
            if(mFaceNeighbours[parent | 0] == face)
            {
                mFaceNeighbours[parent | 0] = -2;
            }
            else
            {
                mFaceNeighbours[parent | 2] = -2;
            }
            DecrementRef(parent);
        }
        if((parent = mFaceStates[face | 1]) >= 0)
        {
            mFaceStates[face | 1] = -1;
            if(mFaceNeighbours[parent | 3] == face)
            {
                mFaceNeighbours[parent | 3] = -2;
            }
            else
            {
                mFaceNeighbours[parent | 1] = -2;
            }
            DecrementRef(parent);
        }
    }

    /// <summary>
    /// Returns -2 when the allocator has no free slot; otherwise returns the face index slot * 4,
    /// so slot 5 gives 20. Old parent links in the reused slot are removed, and the state word
    /// starts with a count of one.
    /// </summary>
    internal int AllocateFace(long key)
    {
        int face;
        if((face = mFaceAllocator.Allocate(key)) < 0)
        {
            return -2;
        }
        face <<= 2;
        UnlinkFace(face);
        mFaceStates[face | 3] = 512;
        return face;
    }

    /// <summary>
    /// The reference count lives in bits 9 to 12 of state word 3 and steps by 512, so it ranges
    /// from 0 to 15. Dropping the last reference (field 512) frees the slot. Decrementing from 0 is
    /// reported and leaves the state unchanged.
    /// </summary>
    internal void DecrementRef(int face)
    {
        int faceState;
        int countBits = (faceState = mFaceStates[face | 3]) & 7680;
        if(countBits != 0)
        {
            if(countBits == 512)
            {
                mFaceAllocator.Free(face >> 2);
            }
        }
        else
        {
            TinmanException.Report("MeshBuffer.XDagLockDecrement", null);
            return;
        }
        mFaceStates[face | 3] = faceState - 512;
    }

    /// <summary>
    /// The first reference acquires the slot from the allocator. At 15 references (field 7680), a
    /// further increment is reported and ignored, which keeps the count from carrying into bit 13.
    /// </summary>
    internal void IncrementRef(int face)
    {
        int faceState;
        switch((faceState = mFaceStates[face | 3]) & 7680)
        {
            case 0:
                mFaceAllocator.Acquire(face >> 2);
                break;
            case 7680:
                TinmanException.Report("MeshBuffer.XDagLockIncrement", null);
                return;
        }
        mFaceStates[face | 3] = faceState + 512;
    }
    #endregion
}
