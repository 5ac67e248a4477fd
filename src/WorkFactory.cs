/// <summary>
/// Abstract base for work that maps a T0 input to a T1 result. Create builds a ResultOperation with
/// optional context and handlers. Submit takes a recycled ResultTask from a static pool, one per
/// T0/T1 pair, fills it with this work, the input, a context and handlers, and enqueues it on the
/// shared TaskPool under that pool's lock. Release resets a task and hands it back to the same
/// pool.
/// </summary>
internal abstract class WorkFactory<T0, T1> : NamedSubject, IWorkBuilder<T0, T1>, ILinkable
{
	private JobCompleteHandler<T0> completeHandler;
	private JobFailHandler<T0> failHandler;

	public abstract T1 Evaluate(T0 input);

	/// <summary>
	/// Default completion handler that Submit copies onto a task when the call passes none.
	/// </summary>
	public JobCompleteHandler<T0> InputFilter {
		get { return completeHandler; }
		set { completeHandler = value; }
	}

	/// <summary>
	/// Default failure handler that Submit copies onto a task when the call passes none.
	/// </summary>
	public JobFailHandler<T0> OutputFilter {
		get { return failHandler; }
		set { failHandler = value; }
	}

	[Factory]
	public static IWorkBuilder<T0, T1> Create(WorkCallback<T0, T1> callback, string name = "unnamed-task", JobPriority priority = default(JobPriority), IContext context = null, JobCompleteHandler<T0> onCompleted = null, JobFailHandler<T0> onFailed = null) {
		ResultOperation<T0, T1> operation = new ResultOperation<T0, T1>(name, callback, priority);
		if (context != null) {
			operation.Domain = context;
		}
		operation.InputFilter = onCompleted;
		operation.OutputFilter = onFailed;
		return operation;
	}

	public WorkQueue<T0, T1> CreateQueue(bool enabled = true, bool preserveOrder = false, int maxPending = 16) {
		// A negative maxPending means no limit (-1 becomes int.MaxValue); zero is passed on
		// unchanged.
		return new ResultQueue<T0, T1>(this, preserveOrder, maxPending < 0 ? int.MaxValue : maxPending, enabled);
	}

	public TaskItemResult<T1> Submit(T0 input, IContext context = null, JobCompleteHandler<T0> onCompleted = null, JobFailHandler<T0> onFailed = null) {
		TaskPool pool = TaskPool.GetInstance();
		ThreadLock syncLock = pool.SyncLock;
		// One lock covers both taking from the task pool and enqueuing.
		syncLock.Enter();
		ResultTask<T0, T1> task;
		try {
			task = taskPool.GetInstance().Take();
			task.Function = this;
			task.Input = input;
			// A per-call context wins over Domain; per-call handlers likewise win over the
			// defaults.
			if (context != null) {
				task.group = context;
			} else if (Domain != null) {
				task.group = Domain;
			}
			if (onCompleted != null) {
				task.Completed = onCompleted;
			} else if (InputFilter != null) {
				task.Completed = completeHandler;
			}
			if (onFailed != null) {
				task.OnFailed = onFailed;
			} else if (OutputFilter != null) {
				task.OnFailed = failHandler;
			}
			task.lockObj = syncLock;
			pool.Enqueue(task);
		} finally {
			syncLock.Exit();
		}
		return task;
	}

	protected WorkFactory(string name, JobPriority priority) : base(name, priority) {
	}

	internal static void Release(ResultTask<T0, T1> task) {
		task.Reset();
		TaskPool pool;
		ThreadLock syncLock;
		// If the TaskPool or its lock is gone, the reset task is simply not returned to the pool.
		if ((pool = TaskPool.TryGetInstance()) == null || (syncLock = pool.SyncLock) == null) {
			return;
		}
		syncLock.Enter();
		try {
			taskPool.GetInstance().Return(task);
		} finally {
			syncLock.Exit();
		}
	}

	private static SimplePool<ResultTask<T0, T1>> CreatePool() {
		return new SimplePool<ResultTask<T0, T1>>(DefaultPoolPolicy<ResultTask<T0, T1>>.Instance, 256);
	}

	/// <summary>
	/// The pool is built by CreatePool on first use.
	/// </summary>
	private static readonly SingletonBase<SimplePool<ResultTask<T0, T1>>> taskPool = new FactorySingleton<SimplePool<ResultTask<T0, T1>>>(new FactoryMethod<SimplePool<ResultTask<T0, T1>>>(CreatePool));
}
