/*
 * Process-wide pool that runs task items on background jobs. Enqueue sends fire-and-forget items
 * to a deferred deque and all others to a pending list. DispatchWork moves pending items onto idle
 * or new jobs, favouring the group with the least accumulated run time. Workers hand their job
 * back through ReturnThread, which dispatches again, while deferred items run only when
 * RemoveQueuedGroup pulls them onto the calling thread. SyncLock guards the shared queues and
 * thread lists and also wakes waiting workers and result queues.
 */
using System;

[ApiId("79CDEB5F-21F5-4AB1-8868-7FE721E21E2E")]
internal sealed class TaskPool : DisposableBase
{
	#region Static Fields

	[Borrowed]
	[Allocated]
	private static TaskPool _instance;

	/// <summary>
	/// Set by each worker loop, so BeginWork and EndWork act only on calls made from pool threads.
	/// </summary>
	[ThreadStatic]
	internal static bool IsWorkerThread;

	#endregion Static Fields

	#region Instance Fields

	[Borrowed]
	internal IContext DefaultGroup;

	[Borrowed]
	internal ThreadLock SyncLock;

	private Deque<TaskItem> _readyItems;

	private volatile bool _disposing;

	[Borrowed]
	private IIndexedList<TaskItem> _pendingItems;

	[Borrowed]
	private IDeque<TaskItem> _deferredItems;

	/// <summary>
	/// Read without the lock by RemoveQueuedGroup to skip locking when nothing is deferred.
	/// </summary>
	private bool _deferredEmpty;

	/// <summary>
	/// Extra thread allowance added to the pool size for each open BeginWork call.
	/// </summary>
	private int _jobCount;

	private int _major;

	private RunFlags _runFlags;

	[Borrowed]
	internal IIndexedList<Job> Threads;

	[Borrowed]
	internal IDeque<Job> IdleThreads;

	#endregion Instance Fields

	#region Static Properties

	/// <summary>
	/// Zero before initialization or during shutdown. Otherwise it is the computed pool size
	/// without the BeginWork allowance.
	/// </summary>
	public static int ThreadCount
	{
		get
		{
			TaskPool instance;

			if ((instance = TryGetInstance()) == null)
			{
				return 0;
			}

			return GetPoolSize(instance._major);
		}
	}

	#endregion Static Properties

	#region Static Methods

	/// <summary>
	/// Raises the thread limit by one and dispatches at once, so pending items can use the extra
	/// slot. Calls from non-worker threads are ignored.
	/// </summary>
	public static void BeginWork()
	{
		TaskPool instance;

		if (!IsWorker() || ((instance = TryGetInstance()) == null))
		{
			return;
		}

		var @lock = instance.SyncLock;
		@lock.Enter();

		try
		{
			instance._jobCount++;
			instance.DispatchWork();
		}
		finally
		{
			@lock.Exit();
		}
	}

	public static void EndWork()
	{
		TaskPool instance;

		if (!IsWorker() || ((instance = TryGetInstance()) == null))
		{
			return;
		}

		var @lock = instance.SyncLock;
		@lock.Enter();

		try
		{
			// Floors at zero, so extra EndWork calls cannot push the limit below the pool size.
			instance._jobCount = MathUtil.Max(0, instance._jobCount - 1);
		}
		finally
		{
			@lock.Exit();
		}
	}

	/// <summary>
	/// Sleeps at most 50 ms or until the next pulse on SyncLock, such as the one DispatchWork sends
	/// after assigning items.
	/// </summary>
	public static void WaitForReady()
	{
		TaskPool instance;
		ThreadLock @lock;

		if (((instance = TryGetInstance()) == null) || ((@lock = instance.SyncLock) == null))
		{
			return;
		}

		@lock.Enter();

		try
		{
			@lock.Wait(50);
		}
		finally
		{
			@lock.Exit();
		}
	}

	protected override void ReleaseResources()
	{
		if (DefaultGroup != null)
		{
			DefaultGroup.Dispose();
			DefaultGroup = null;
		}

		if (Threads != null)
		{
			Job.StopAll(Threads);
			Threads = null;
		}

		if (IdleThreads != null)
		{
			Job.StopAll(IdleThreads);
			IdleThreads = null;
		}

		if (SyncLock != null)
		{
			SyncLock.Dispose();
			SyncLock = null;
		}

		_pendingItems = null;
		_deferredItems = null;
		_readyItems = null;

		base.ReleaseResources();
	}
	#endregion Static Methods

	#region Constructors

	private TaskPool()
			: base(false)
	{
		SyncLock = new ThreadLock();
		IdleThreads = new Deque<Job>(12);
		Threads = new ArrayList<Job>(12);
		_runFlags = RunFlags.Background;
		_major = 0;
		_pendingItems = new ArrayList<TaskItem>(12);
		_deferredItems = new Deque<TaskItem>(12);
		DefaultGroup = new IContext("Default");
		_readyItems = new Deque<TaskItem>(12);
	}
	#endregion Constructors

	#region Methods

	internal static TaskPool GetInstance()
	{
		var instance = TryGetInstance();

		if (instance == null)
		{
			TinmanException.Report("TaskPool.GetInstance", "Not initialized; must call TinmanModule.Initialize first.");
		}

		return instance;
	}

	/// <summary>
	/// Returns null while shutdown is in progress, so callers treat a disposing pool as absent.
	/// </summary>
	internal static TaskPool TryGetInstance()
	{
		var instance = _instance;
		var zero = instance;

		if ((instance == null) || (zero._disposing))
		{
			return null;
		}

		return zero;
	}

	internal static void Initialize()
	{
		_instance = new TaskPool();
	}

	private static bool IsWorker()
	{
		return IsWorkerThread;
	}

	/// <summary>
	/// A size of 0 means seven eighths of the processors, with a floor of 2. For example, 8
	/// processors give 7, 16 give 14, and 2 give 1, raised to 2.
	/// </summary>
	private static int GetPoolSize(int pSize)
	{
		return MathUtil.Max(2, pSize == 0 ? (PlatformInfo.ProcessorCount * 7 / 8) : pSize);
	}

	/// <summary>
	/// _disposing is set before Dispose, so TryGetInstance already returns null during teardown.
	/// </summary>
	internal static void Shutdown()
	{
		if ((_instance == null) || (_instance._disposing))
		{
			return;
		}

		_instance._disposing = true;
		_instance.Dispose();
		_instance = null;
	}

	/// <summary>
	/// Cancels queued items of a group and can also collect running ones. Pending and deferred
	/// matches are completed as cancelled and removed. Running matches are only collected and get
	/// waitCount raised, so a persistent one waits in SignalDone. Returns null when nothing
	/// matched.
	/// </summary>
	[Configure]
	internal TaskItem[] RemoveGroupItems(IContext group, bool includeRunning)
	{
		if (!StateExtensions.IsStarted(this))
		{
			return null;
		}

		IIndexedList<TaskItem> removed = null;

		SyncLock.Enter();

		try
		{
			for (var i = 0; (i < _pendingItems.Length); i++)
			{
				var item = _pendingItems.GetAt(i);

				if (item.group == group)
				{
					if (removed == null)
					{
						removed = new ArrayList<TaskItem>(12);
					}

					removed.Add(item);

					item.Complete();
					// i-- keeps the index on the element that moved into the removed position.
					_pendingItems.RemoveAt(i--);
				}
			}

			for (var i = _deferredItems.Length; (i > 0); i--)
			{
				var item = _deferredItems.RemoveFirst();

				if (item.group != group)
				{
					_deferredItems.AddLast(item);
				}
				else
				{
					if (removed == null)
					{
						removed = new ArrayList<TaskItem>(12);
					}

					removed.Add(item);
					item.Complete();
				}
			}

			_deferredEmpty = (_deferredItems.Length == 0);

			if (includeRunning)
			{
				for (var i = 0; (i < Threads.Length); i++)
				{
					var item = ((WorkerThread)Threads.GetAt(i).Work).Current;

					if (item.group != group)
					{
						continue;
					}

					item.waitCount++;

					if (removed == null)
					{
						removed = new ArrayList<TaskItem>(12);
					}

					removed.Add(item);
				}
			}

			SyncLock.PulseAll();
		}
		finally
		{
			SyncLock.Exit();
		}

		if (removed == null)
		{
			return null;
		}

		return removed.ToArray();
	}

	/// <summary>
	/// The thread limit is the pool size plus the BeginWork allowance.
	/// </summary>
	private void DispatchWork()
	{
		if ((_pendingItems.Length == 0) || _disposing)
		{
			return;
		}

		var maxThreads = GetPoolSize(_major);
		maxThreads += _jobCount;

		if (Threads.Length >= maxThreads)
		{
			return;
		}

		var needsSignal = false;

		// Groups with pending items start at 0, then each running worker adds its item's elapsed
		// time to its group. The pending item whose group has the lowest total is picked, with
		// ties going to the earliest. Each pick adds 1, so equal groups alternate. With group A
		// running for 500 and group B idle, B's item goes first.
		for (var i = 0; (i < _pendingItems.Length); i++)
		{
			_pendingItems.GetAt(i).group.ThreadTime = 0L;
		}

		var time = Clock.Timestamp;

		for (var i = 0; (i < Threads.Length); i++)
		{
			var worker = (WorkerThread)Threads.GetAt(i).Work;

			worker.Group.ThreadTime += time - worker.Current.startedAt;
		}

		while ((_pendingItems.Length > 0) && (Threads.Length < maxThreads))
		{
			var itemPos = 0;
			var item = _pendingItems.GetAt(0);
			var minTime = item.group.ThreadTime;

			for (var i = 1; (i < _pendingItems.Length); i++)
			{
				var item2 = _pendingItems.GetAt(i);
				var item2Time = item2.group.ThreadTime;

				if (item2Time < minTime)
				{
					item = item2;
					itemPos = i;
					minTime = item2Time;
				}
			}

			_pendingItems.RemoveAt(itemPos);
			item.group.ThreadTime++;
			item.startedAt = time;
			Job job = null;

			// Takes the first idle job that is still active, disposes inactive ones and rotates
			// the rest back.
			for (var i = IdleThreads.Length; (i > 0); i--)
			{
				var idle = IdleThreads.RemoveFirst();

				if (idle.IsActive6)
				{
					if (job == null)
					{
						job = idle;
						continue;
					}

					IdleThreads.AddLast(idle);
					continue;
				}

				idle.Dispose();
			}

			if (job == null)
			{
				var worker = new WorkerThread();
				job = new Job();
				// New jobs are named from the low 32 bits of a unique id, in padded hex.
				job.Name = TextBuilder.CreateParser("TaskThread-#").Arg(UniqueId.Next().Value & 0xFFFFFFFFL, NumberStyle.HexPadded);
				job.Work = worker;
				job.State2 = this;
				job.Priority = _runFlags;
				job.Start();
			}

			Threads.Add(job);
			((WorkerThread)job.Work).CurrentItem = item;
			needsSignal = true;
		}

		if (!needsSignal)
		{
			return;
		}

		SyncLock.PulseAll();
	}

	/// <summary>
	/// Clears the worker's item. Unless the pool is shutting down, it puts the job at the front of
	/// the idle deque, so the most recently used job is reused first, then dispatches remaining
	/// work.
	/// </summary>
	internal void ReturnThread(Job job)
	{
		SyncLock.Enter();

		try
		{
			((WorkerThread)job.Work).CurrentItem = null;

			if (_disposing)
			{
				return;
			}

			Threads.Remove(job);
			IdleThreads.AddFirst(job);
			DispatchWork();
		}
		finally
		{
			SyncLock.Exit();
		}
	}

	/// <summary>
	/// Runs all deferred items of the group on the calling thread. Matches are moved out under the
	/// lock, then run in queued order after the lock is released. Returns whether any item matched.
	/// </summary>
	[Synchronized]
	internal bool RemoveQueuedGroup(IContext group)
	{
		if (_deferredEmpty)
		{
			return false;
		}

		var found = false;
		SyncLock.Enter();

		try
		{
			if (_deferredItems.Length == 0)
			{
				return false;
			}

			for (var i = _deferredItems.Length; (i > 0); i--)
			{
				var item = _deferredItems.RemoveFirst();

				if (item.group == group)
				{
					_readyItems.AddLast(item);
					found = true;
					continue;
				}

				_deferredItems.AddLast(item);
			}

			_deferredEmpty = (_deferredItems.Length == 0);
		}
		finally
		{
			SyncLock.Exit();
		}

		while (_readyItems.Count > 0)
		{
			var item = _readyItems.RemoveFirst();
			item.startedAt = Clock.Timestamp;
			item.Run();
		}

		return found;
	}

	/// <summary>
	/// Completes the item as cancelled, without queuing it, when the pool is shutting down or the
	/// item's group has not started.
	/// </summary>
	internal void Enqueue(TaskItem element)
	{
		if (_disposing)
		{
			element.Complete();

			return;
		}

		element.queuedAt = Clock.Timestamp;

		if (!StateExtensions.IsStarted(element.group))
		{
			element.Complete();

			return;
		}

		if (element.IsFireAndForget)
		{
			_deferredItems.AddLast(element);
			_deferredEmpty = false;

			return;
		}

		_pendingItems.Add(element);

		DispatchWork();
	}
	#endregion Methods
}
