/// <summary>
/// Drives refinement within a user-provided background thread.
/// </summary>
sealed partial class RefinementThread : Callback
{
    public override void Execute(
      RunContext context)
    {
        // The run argument must be a MeshBuffer.
        buffer = (MeshBuffer)context.Argument;

        ThreadLock sync = buffer.Sync;

        while (!context.IsCancelled)
        {
            if (buffer.Stopping) { break; }

            // Bit 0 of DebugFlags makes every pass throw a TinmanException out of Execute.
            if ((buffer.DebugFlags & 1) != 0)
            {
                throw
                    TinmanException.Create(
                        "MeshBuffer_RefinementThread.Run",
                        "Fake error in refinement thread.",
                        null);
            }

            sync.Enter();
            MeshBase info_i; bool diverge; TileCoverage deps;

            int bufHead, bufCap;

            // bufCap is WriteHead minus ReadHead, read under the lock. It is negative when
            // ReadHead is ahead, and most later steps branch on its sign.
            try { bufHead = buffer.WriteHead; bufCap = bufHead - buffer.ReadHead; }
            finally { sync.Exit(); }

            // Runs outside the lock, and the count it returns decides lru_reexport and how far
            // ReadHead advances.
            int refiners = buffer.FlushPending(bufCap);

            bool lru_reexport = refiners == 0 && buffer.LruEnabled;

            sync.Enter();
            bool async_refine, break_out;

            try
            {
                if (bufCap >= 0) { buffer.ReadHead += refiners; }

                // Makes one pass over the queue's current length. Entries with QueueIndex >= 0
                // that are Removed and unreferenced are discarded and waiters are woken, while
                // other such entries go back to the tail. Entries with a negative QueueIndex leave
                // the queue.
                int triage = buffer.Queue.Length; while (triage-- > 0)
                {
                    info_i = buffer.Queue.Dequeue();

                    if (info_i.QueueIndex >= 0)
                    {
                        if (info_i.Removed && info_i.RefCount == 0)
                        {
                            info_i.QueueIndex = -1;
                            info_i.Discard();
                            sync.PulseAll();
                        }
                        else { buffer.Queue.Enqueue(info_i); }
                    }
                }

                // With nothing queued, ReadHead catches up with WriteHead, and CommitHead does too
                // if it was level with ReadHead. The thread then waits 50 and loops, and continue
                // inside try still runs finally, which releases the lock.
                if (buffer.Queue.Length == 0)
                {
                    if (buffer.WriteHead > buffer.ReadHead)
                    {
                        if (buffer.ReadHead == buffer.CommitHead) { buffer.CommitHead = buffer.WriteHead; }
                        buffer.ReadHead = buffer.WriteHead;
                    }

                    sync.Wait(50);
                    continue;
                }

                // Also waits while every buffered entry was just flushed or while CommitHead
                // differs from ReadHead.
                if
                (
                  bufCap == refiners || (bufCap >= 0 && buffer.CommitHead != buffer.ReadHead)
                )
                { sync.Wait(50); continue; }

                // cooldown is the time until the earliest DueTime, capped at 100000 microseconds
                // and 0 once any entry is due, then divided by 1000: an entry due in 2500
                // microseconds gives 2.
                int cooldown; if (lru_reexport)
                {
                    long t = PlatformInfo.ElapsedMicroseconds; cooldown = 100000; triage = buffer.Queue.Length;

                    for (int tx = 0; tx < triage; ++tx)
                    {
                        MeshBase info_tx = buffer.Queue.GetAt(tx);

                        if (info_tx.DueTime <= t) { cooldown = 0; break; }
                        cooldown = (int)MathUtil.Min(cooldown, info_tx.DueTime - t);
                    }

                    cooldown /= 1000;
                }
                else { cooldown = 0; }

                sync.Wait(cooldown);
                info_i = buffer.Queue.Dequeue();

                if (info_i.Removed) { buffer.Queue.Enqueue(info_i); continue; }
                deps = info_i.GetCoverage();
                if (bufCap < 0) { info_i.RefreshScale(); }
            }

            finally { sync.Exit(); }

            // Coverage, or a true result from ClearDirtyFlags, clears async_refine and forces the
            // UpdateQuality path below.
            async_refine = true; if (deps != null)
            {
                async_refine = default;
                deps.Bind(info_i.Add);
            }

            if (buffer.ClearDirtyFlags()) { async_refine = default; }

            // The entry is put back untouched only when bufCap is negative, async_refine still
            // holds and the entry is not yet due.
            if (bufCap >= 0 || !async_refine || info_i.DueTime <= PlatformInfo.ElapsedMicroseconds)
            {
                break_out = default;
                // The stored Diverged flag is reused only for an entry at quality 100 already
                // stamped with this WriteHead. Otherwise UpdateQuality runs and the entry is
                // stamped.
                async_refine &= info_i.Quality == 100 && info_i.Version == bufHead;

                if (bufCap < 0 || !async_refine) { diverge = info_i.UpdateQuality(); info_i.Version = bufHead; }
                else { diverge = info_i.Diverged; }

                buffer.FlushPending(default);
            }
            else { break_out = true; diverge = default; }

            sync.Enter();
            try
            {
                if (break_out) { buffer.Queue.Enqueue(info_i); continue; }

                if (bufCap >= 0) { buffer.ReadHead++; }

                buffer.RefreshBudget();

                if (bufCap >= 0 && buffer.Pending.Available == 0) { buffer.CommitHead = buffer.ReadHead; }

                // A diverged entry that is not forced to refresh moves to buffer.Changed, every
                // other entry returns to the queue, and waiters are woken in both cases.
                if (diverge && !info_i.ForceRefresh)
                {
                    buffer.Changed.Add(info_i);
                    info_i.Diverged = true;
                }
                else
                {
                    buffer.Queue.Enqueue(info_i);
                    info_i.Diverged = default;
                }

                info_i.ForceRefresh = default; sync.PulseAll();
            }

            finally { sync.Exit(); }
        }
    }

    /// <summary>
    /// Runs a final Update(true) when the buffer still has trees.
    /// </summary>
    public void OnExit()
    {
        if (buffer.Trees != null) { buffer.Update(true); }
    }



    protected override void ReleaseResources()
    {
        buffer = null;
        base.ReleaseResources();
    }
}
