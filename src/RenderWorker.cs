/*
 * Runs a worker loop over the ParticleBuffer in the run context. Under the buffer's lock it counts
 * the last pass, drops expired particles and publishes head or generation changes. Then it either
 * idles while processed frames equal the target or snapshots the pending range, which is written
 * outside the lock. PulseAll wakes waiters on each state change.
 */
using System;

internal sealed class RenderWorker : DisposableBase, IWorkItem, Disposable, IDisposableResource, IDisposable
{
	public void Prepare()
	{
	}

	public void Execute(RunContext context)
	{
		ParticleBuffer buffer = (ParticleBuffer)context.State;
		ThreadLock sync = buffer.SyncLock;
		bool stepped = false;
		while (!context.IsOwnerRunning)
		{
			sync.Enter();
			int start;
			int count;
			try
			{
				// The frame count for a finished pass is raised on the next locked pass, so it
				// only changes under the lock.
				if (stepped)
				{
					stepped = false;
					buffer.ProcessedFrames++;
				}
				buffer.DropExpired();
				if (buffer.SyncedHead != buffer.Head || buffer.SyncedGeneration != buffer.Generation)
				{
					buffer.SyncedHead = buffer.Head;
					buffer.SyncedGeneration = buffer.Generation;
					sync.PulseAll();
				}
				if (buffer.ProcessedFrames == buffer.TargetFrames)
				{
					if (!buffer.IsIdle)
					{
						buffer.IsIdle = true;
						sync.PulseAll();
					}
					// Waits with a 50 timeout, then rechecks from the top.
					sync.Wait(50);
					continue;
				}
				count = buffer.PendingCount;
				start = buffer.SyncedHead;
				if (buffer.IsIdle)
				{
					buffer.IsIdle = false;
					sync.PulseAll();
				}
			}
			finally
			{
				sync.Exit();
			}
			if (count > 0)
			{
				buffer.WriteWrapped(start, count, false);
			}
			stepped = true;
		}
	}

	public void Begin()
	{
	}

	public RenderWorker()
		: base(false)
	{
	}
}
