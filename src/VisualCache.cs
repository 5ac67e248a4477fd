/*
 * Loads sprite sets in the background and makes them drawable. On update frames ProcessPending
 * uploads finished loads into the atlas and index mesh, but only when no frame marker is waiting.
 * It then queues the current removal count as a marker. On draw frames CompleteLoads pops that
 * marker and removes the keys queued after it. Each step passes on to next once its own queue work
 * is done.
 */
using System;

/// <summary>
/// Responsible for managing all on-demand graphics elements.
/// </summary>
internal sealed partial class VisualCache : DisposableBase, CacheObject
{
    static VisualCache()
    {
        log = LogFactory.GetLogger("Solvedex.Engine.Drawing.VisualCache");
    }

    /// <summary>
    /// Called once every update frame to prepare the cache for use in the next draw frame.
    /// </summary>
    public void ProcessPending()
    {
        if (frameQueue.Count == 0)
        {
            // The count is fixed up front, so unfinished tasks put back at the tail are looked at
            // once per call.
            int remaining = loadQueue.Count;

            while (remaining-- > 0)
            {
                int index = loadQueue.Dequeue();
                TaskItemResult<BufferSet> task;

                // Skip uncompleted tasks.
                if (!(task = loadTasks[index]).WaitUntilDone(0))
                {
                    loadQueue.Enqueue(index);
                    continue;
                }

                // Resolve to utilise in graphics thread.
                loadTasks[index] = null;
                BufferSet buffers;

                try
                {
                    buffers = task.Finish(true);
                }
                catch (LoadException ex)
                {
                    // A failed load is logged, its key released and the set skipped.
                    if (Logger.IsWarnEnabled(log))
                    {
                        Logger.Warn(log, ex);
                    }

                    keys.Release(index);
                    continue;
                }

                // Utilise loaded data.
                Upload(index, buffers);
            }

            // Request GPU buffer update.
            next.ProcessPending();
        }

        frameQueue.Enqueue(removals.Count);
    }

    /// <summary>
    /// Called once every draw frame to dispose of unused cache items.
    /// </summary>
    public void CompleteLoads()
    {
        if (frameQueue.Count == 0)
        {
            return;
        }

        // A marker of 3 with 5 removals queued now removes 2 keys from the front.
        int stale = removals.Count - frameQueue.RemoveFirst();

        while (stale-- > 0)
        {
            keys.Remove(removals.RemoveFirst());
        }

        // Request GPU buffer update.
        if (frameQueue.Count == 0)
        {
            // The next cache completes only once every marker has been consumed.
            next.CompleteLoads();
        }
    }

    protected override void ReleaseResources()
    {
        if (loader != null)
        {
            // The loader is deactivated before it is disposed.
            loader.SetActive(false);
            loader.Dispose();
            loader = null;
        }

        if (atlas != null)
        {
            atlas.Dispose();
            atlas = null;
        }

        if (imagePool != null)
        {
            imagePool.Dispose();
            imagePool = null;
        }

        if (indexMesh != null)
        {
            indexMesh.Dispose();
            indexMesh = null;
        }

        keys = null;
        loadTasks = null;
        loadQueue = null;
        keyIndex = null;
        keyData = null;
        spriteOrders = null;
        ranges = null;
        bounds = null;
        frameQueue = null;
        removals = null;
        next = null;
        texture = null;
        allocator = null;
        device = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Compile raw data into final draw.
    /// </summary>
    private void Upload(int index, BufferSet buffers)
    {
        bounds[index] = buffers.Bounds;
        int length = buffers.Images.Length;
        int offset;

        // Find contiguous location or require another buffer allocation.
        if ((offset = allocator.Allocate(length)) < 0)
        {
            // When no contiguous space is left, the allocator is reset and every stored sprite
            // order is re-laid and rewritten before the allocation is tried again.
            allocator.Reset();

            for (int i = 0; i < spriteOrders.Length; i++)
            {
                RefreshIndices(i, -1);
            }

            offset = allocator.Allocate(length);
        }

        keyData[index] = buffers.Keys;
        spriteOrders[index] = buffers.SpriteIds;
        // Each sprite takes six indices, so offset 10 with length 4 gives the range 60..84.
        ranges[index] = Point.Of(offset * 6, (offset + length) * 6);

        // Store buffers in VRAM.
        for (int i = 0; i < length; i++)
        {
            var size = buffers.Sizes[i];
            atlas.Write(buffers.SpriteIds[i], buffers.Images[i], size.X, size.Y, 0, -1);
            // The image goes back to the pool once it is written to the atlas.
            imagePool.Release(buffers.Images[i]);
            buffers.Images[i] = null;
        }

        RefreshIndices(index, offset);
    }

    /// <summary>
    /// Refresh the index buffer from the cached sprite orders.
    /// </summary>
    private void RefreshIndices(int index, int offset)
    {
        int[] sequence;

        // Slots with no loaded sprites are skipped, including during the re-layout above.
        if ((sequence = spriteOrders[index]) == null)
        {
            return;
        }

        int length = sequence.Length;

        if (offset < 0)
        {
            offset = allocator.Allocate(length);
            ranges[index] = Point.Of(offset * 6, (offset + length) * 6);
        }

        var indices = indexMesh.Indices;
        var writer = indices.Lock(Anchor.UnsignedShort, length * 6);
        indices.Clear(offset * 6, length * 6);

        for (int i = 0; i < length; i++)
        {
            int sprite = sequence[i];
            int vertex = atlas.GetVertex(sprite);
            // Each sprite quad becomes two triangles, vertex, vertex+1, vertex+2 and vertex+3,
            // vertex+2, vertex+1.
            writer.PutInt32(vertex);
            writer.PutInt32(vertex + 1);
            writer.PutInt32(vertex + 2);
            writer.PutInt32(vertex + 3);
            writer.PutInt32(vertex + 2);
            writer.PutInt32(vertex + 1);
        }

        indices.Flush();
    }
}
