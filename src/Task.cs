/*
 * Runs work items on a shared thread pool and collects their outcomes. ResultQueue starts items
 * through a work builder, keeps them in a deque, and returns finished results either in the order
 * they were added or in the order they complete. Each TaskItem carries its own lock. A worker
 * calls Run, which stores any error and calls SignalDone to mark completion and wake waiters,
 * while Finish blocks through SetHold until then and returns the result or throws. The file also
 * holds the worker loop, delegate-backed work definitions, and file operations that can be
 * chained, rebuilt from configuration values and executed against a progress sink.
 */
using System;

/// <summary>
/// Holds started items and returns their results one at a time. _slot holds an item already found
/// done and taken off the deque, so IsEmpty must check both places.
/// </summary>
internal sealed class ResultQueue<T0, T1> : WorkQueue<T0, T1>
{
	#region Instance Fields

	/// <summary>
	/// Only IsFull reads this limit. Add does not check it, so the limit holds only when callers
	/// check IsFull before adding.
	/// </summary>
	private readonly int _parallelism;

	/// <summary>
	/// When true, results come back in the order items were added. When false, any finished item
	/// may be returned first.
	/// </summary>
	private readonly bool _preserveResults;

	private readonly IDeque<TaskItemResult<T1>> _slotList;

	private TaskItemResult<T1> _slot;

	private readonly IWorkBuilder<T0, T1> _factory;

	private readonly bool _streamingMerge;

	#endregion Instance Fields

	#region Internal Properties

	public bool IsEmpty
	{
		get
		{
			return _slot == null && _slotList.Length == 0;
		}
	}

	public bool IsFull
	{
		get
		{
			return _slotList.Length >= _parallelism;
		}
	}

	/// <summary>
	/// Looks for a finished item without blocking and parks it in _slot, polling each candidate
	/// with WaitUntilDone(0). With order preserved, only the head is checked, and it goes back to
	/// the front if unfinished. Otherwise each item is checked once and unfinished ones rotate to
	/// the back. For A (busy) then B (done), the deque ends as A and B moves to _slot.
	/// </summary>
	public bool HasReadyItem
	{
		get
		{
			if (_slot != null)
			{
				return true;
			}

			var length = _slotList.Length;

			if (_preserveResults)
			{
				// Limits the scan to the head item so a later item can never overtake an earlier
				// one.
				length = MathUtil.Min(1, length);
			}

			while (length-- > 0)
			{
				var item = _slotList.RemoveFirst();

				if (item.WaitUntilDone(0))
				{
					_slot = item;

					return true;
				}

				if (_preserveResults)
				{
					_slotList.AddFirst(item);

					continue;
				}

				_slotList.AddLast(item);
			}

			return false;
		}
	}

	public IWorkBuilder<T0, T1> Factory
	{
		get
		{
			return _factory;
		}
	}

	#endregion Internal Properties

	#region Methods

	/// <summary>
	/// Takes every remaining item and discards its value. A failure thrown by Finish propagates and
	/// stops the drain.
	/// </summary>
	public void Drain()
	{
		while (!IsEmpty)
		{
			Take();
		}
	}

	/// <summary>
	/// Returns default(T1) when nothing is queued. Otherwise it waits on the pool lock, up to 50 ms
	/// per round, until some item finishes, then finishes that item. _streamingMerge is passed as
	/// Finish's throwing flag, so when it is false a cancelled item yields its result instead of an
	/// exception.
	/// </summary>
	public T1 Take()
	{
		if (IsEmpty)
		{
			return default(T1);
		}

		while (!HasReadyItem)
		{
			TaskPool.WaitForReady();
		}

		// The slot is cleared before Finish runs, so a throwing Finish cannot leave the same item
		// to be returned again.
		var item = _slot;
		_slot = null;

		return item.Finish(_streamingMerge);
	}

	public void Add(T0 tInitial)
	{
		// The item starts as soon as it is added, and the three trailing arguments are passed as
		// null.
		_slotList.AddLast(_factory.Start(tInitial, null, null, null));
	}
	#endregion Methods

	#region Constructors
	internal ResultQueue(IWorkBuilder<T0, T1> factory, bool preserveResults, int parallelism, bool streamingMerge)
	{
		_factory = factory;
		_preserveResults = preserveResults;
		_parallelism = parallelism;
		_streamingMerge = streamingMerge;
		_slotList = new Deque<TaskItemResult<T1>>(12);
	}
	#endregion Constructors
}

internal abstract partial class TaskItemResult<T0> : TaskItem
{
	#region Methods

	/// <summary>
	/// Waits for the item, returns its value and hands the item back to its factory. With throwing
	/// false, a cancellation ends quietly while any other error still throws.
	/// </summary>
	public abstract T0 Finish(bool throwing = true);

	#endregion Methods

	#region Constructors

	protected TaskItemResult()
	{
	}

	#endregion Constructors
}

internal abstract partial class TaskItem
{
	#region Static Fields

	/// <summary>
	/// Shared instance assigned by Complete. Finish compares against it by reference to tell
	/// cancellation apart from a real failure.
	/// </summary>
	protected static readonly ErrorInfo CancelledResult = new ErrorInfo("TaskResultBase.Cancel", "Task execution has been cancelled.");

	#endregion Static Fields

	#region Instance Fields

	protected ErrorInfo error;

	/// <summary>
	/// When set, SignalDone keeps waiting for registered holders before it returns.
	/// </summary>
	internal bool isPersistent;

	/// <summary>
	/// Count of holders registered through SetHold or RemoveGroupItems. A persistent item's
	/// SignalDone waits until it drops to zero.
	/// </summary>
	internal int waitCount;

	internal bool isDone;

	internal IContext group;

	/// <summary>
	/// Set to null once the item has been seen as done, which makes the waiting methods return at
	/// once.
	/// </summary>
	internal ThreadLock lockObj;

	/// <summary>
	/// Holds a start timestamp until SignalDone and the elapsed run time afterwards. queuedAt
	/// changes the same way.
	/// </summary>
	internal long startedAt;

	internal long queuedAt;

	#endregion Instance Fields

	#region Properties

	internal abstract bool IsFireAndForget
	{
		get;
	}

	public bool IsDone
	{
		get
		{
			return isDone;
		}
	}

	#endregion Properties

	#region Methods

	internal abstract void Run();

	/// <summary>
	/// Reports whether the item is done, blocking for up to timeout only when it is not; a timeout
	/// of 0 is a pure poll. A missing lock counts as done. Once done is seen, the lock reference is
	/// dropped so later calls skip locking.
	/// </summary>
	[Synchronized]
	public bool WaitUntilDone(int timeout = 0)
	{
		ThreadLock @lock;

		if ((@lock = lockObj) == null)
		{
			return true;
		}

		@lock.Enter();

		try
		{
			if (!isDone)
			{
				if (timeout == 0)
				{
					return false;
				}

				// isDone is checked again after this because Wait may return on timeout without
				// any pulse.
				@lock.Wait(timeout);
			}

			if (!isDone)
			{
				return false;
			}
		}
		finally
		{
			@lock.Exit();
		}

		lockObj = null;

		return true;
	}

	/// <summary>
	/// Marks the item finished as cancelled without running it. The pool uses this for items it
	/// rejects or removes.
	/// </summary>
	internal virtual void Complete()
	{
		isDone = true;
		error = CancelledResult;
	}

	internal virtual void Reset()
	{
		error = null;
		isPersistent = false;
		waitCount = 0;
		isDone = false;
		group = null;
		lockObj = null;
	}

	/// <summary>
	/// Publishes completion. Each timestamp becomes a duration of at least 1: started at 1000 and
	/// signalled at 1040 gives 40, and equal stamps give 1. isDone is set and waiters are woken
	/// under the lock. A persistent item then keeps waiting in 50 ms steps while waitCount is
	/// positive, unless the lock reference is cleared.
	/// </summary>
	internal virtual void SignalDone()
	{
		ThreadLock @lock;

		if ((@lock = lockObj) == null)
		{
			return;
		}

		var time = Clock.Timestamp;
		startedAt = MathUtil.Max(1L, time - startedAt);
		queuedAt = MathUtil.Max(1L, time - queuedAt);

		@lock.Enter();

		try
		{
			isDone = true;
			@lock.PulseAll();

			if (!isPersistent)
			{
				return;
			}

			while (waitCount > 0)
			{
				if (lockObj == null)
				{
					return;
				}

				@lock.Wait(50);
			}
		}
		finally
		{
			@lock.Exit();
		}
	}

	/// <summary>
	/// Blocks until the item is done. With state true it first registers as a holder, and the count
	/// is decremented once the item is done. It stops early if the lock reference is cleared, and
	/// then the count is left unchanged.
	/// </summary>
	internal void SetHold(bool state)
	{
		ThreadLock @lock;

		if ((@lock = lockObj) == null)
		{
			return;
		}

		@lock.Enter();

		try
		{
			if (state)
			{
				waitCount++;
			}

			while (!isDone)
			{
				if (lockObj == null)
				{
					return;
				}

				@lock.Wait(50);
			}

			waitCount--;
		}
		finally
		{
			@lock.Exit();
		}

		lockObj = null;
	}
	#endregion Methods

	#region Constructors

	protected TaskItem()
	{
	}

	#endregion Constructors
}

internal abstract partial class TaskItemVoid : TaskItem
{
	#region Static Fields

	public static readonly LogChannel VoidResultType = LogFactory.Get("Tinman.Core.Threading.Pooling.TaskResultVoid");

	#endregion Static Fields

	#region Methods

	/// <summary>
	/// Waits for the item and throws its error, except for cancellation when throwing is false.
	/// </summary>
	public abstract void Finish(bool throwing = true);

	#endregion Methods

	#region Constructors

	protected TaskItemVoid()
	{
	}

	#endregion Constructors
}

/// <summary>
/// Task that runs a JobFactory definition on Input and produces no value.
/// </summary>
internal sealed class VoidTask<T0> : TaskItemVoid
{
	#region Instance Fields

	internal T0 Input;

	internal JobCompleteHandler<T0> Completed;

	internal JobFailHandler<T0> OnFailed;

	internal JobFactory<T0> Definition;

	#endregion Instance Fields

	#region Properties

	internal override bool IsFireAndForget
	{
		get
		{
			// The definition's priority flags decide whether the pool defers the item instead of
			// dispatching it.
			return (Definition.Priority & JobPriority.FireAndForget) != 0;
		}
	}

	#endregion Properties

	#region Methods

	public override void Finish(bool throwing = true)
	{
		// Blocks until Run has signalled. The error is then copied before the item goes to
		// JobFactory.Release, and the outcome comes from that copy.
		SetHold(true);

		var old = error;
		JobFactory<T0>.Release(this);

		if (old == null)
		{
			return;
		}

		// The comparison is by reference, so only the shared cancellation instance is ignored.
		if (!throwing && ((object)old == (object)CancelledResult))
		{
			return;
		}

		throw TaskFailedException.Create("TaskResultVoid_Input.Finish", old);
	}

	/// <summary>
	/// Invokes the completion callback when the item is completed without being run.
	/// </summary>
	internal override void Complete()
	{
		base.Complete();

		if (Completed != null)
		{
			Completed(Input);
		}
	}

	internal override void Reset()
	{
		base.Reset();

		Input = default(T0);
		Completed = null;
		OnFailed = null;
		Definition = null;
	}

	/// <summary>
	/// For persistent items, a failure is logged and the item is released right after signalling.
	/// Other items are released by Finish.
	/// </summary>
	internal override void SignalDone()
	{
		base.SignalDone();

		if (!isPersistent)
		{
			return;
		}

		if ((error != null) && Logger.Warning(VoidResultType))
		{
			Logger.Warning(VoidResultType, TextBuilder.CreateEncoder("Task '#' has failed:\n'#'").Arg(Definition.Name, null).Arg((object)error));
		}

		JobFactory<T0>.Release(this);
	}

	/// <summary>
	/// Input is cleared before the call so the field no longer refers to the argument. On failure,
	/// isDone is set before OnFailed runs, and any exception from OnFailed is caught so that
	/// SignalDone is still reached.
	/// </summary>
	internal override void Run()
	{
		var param = Input;
		Input = default(T0);

		error = SafeInvoker<T0>.InvokeSafely("TaskResultVoid_Input.PerformTask", Definition.Evaluate, param);

		if (error != null)
		{
			isDone = true;

			if (OnFailed != null)
			{
				try
				{
					OnFailed(param, error);
				}
				catch (Exception)
				{
				}
			}
		}

		SignalDone();
	}
	#endregion Methods

	#region Constructors

	public VoidTask()
	{
	}

	#endregion Constructors
}

/// <summary>
/// Task that evaluates a work builder on Input and keeps the returned value for Finish.
/// </summary>
internal sealed class ResultTask<T0, T1> : TaskItemResult<T1>
{
	#region Instance Fields

	internal T0 Input;

	internal JobCompleteHandler<T0> Completed;

	internal JobFailHandler<T0> OnFailed;

	private T1 _result;

	internal IWorkBuilder<T0, T1> Function;

	#endregion Instance Fields

	#region Properties

	internal override bool IsFireAndForget
	{
		get
		{
			return (Function.Priority & JobPriority.FireAndForget) != 0;
		}
	}

	#endregion Properties

	#region Methods

	/// <summary>
	/// Works like the void Finish, but it also copies the stored result before release and returns
	/// it when no exception is thrown.
	/// </summary>
	public override T1 Finish(bool throwing = true)
	{
		SetHold(true);

		var old = error;
		var result = _result;

		WorkFactory<T0, T1>.Release(this);

		if (old != null)
		{
			// Throws for every error except a cancellation when throwing is false.
			if (throwing || (object)old != (object)CancelledResult)
			{
				throw TaskFailedException.Create("TaskResult_Input.Finish", old);
			}
		}
		return result;
	}

	internal override void Complete()
	{
		base.Complete();

		if (Completed != null)
		{
			Completed(Input);
		}
	}

	internal override void Reset()
	{
		base.Reset();

		Input = default(T0);
		_result = default(T1);
		Completed = null;
		OnFailed = null;
		Function = null;
	}

	internal override void Run()
	{
		var param = Input;
		Input = default(T0);

		// PerformTask writes _result only if Evaluate returns, so a failed run leaves the default
		// value.
		error = SafeInvoker<T0>.InvokeSafely("TaskResult_Input.PerformTask", PerformTask, param);

		if (error != null)
		{
			isDone = true;

			if (OnFailed != null)
			{
				try
				{
					OnFailed(param, error);
				}
				catch (Exception)
				{
				}
			}
		}

		SignalDone();
	}

	private void PerformTask(T0 param)
	{
		_result = Function.Evaluate(param);
	}
	#endregion Methods

	#region Constructors

	[Constructor]
	public ResultTask()
	{
	}

	#endregion Constructors
}

/// <summary>
/// Loop body of one pool thread: it waits for the pool to assign Current, runs the item and hands
/// itself back.
/// </summary>
internal sealed class WorkerThread : Callback
{
	#region Instance Fields

	internal IContext Group;

	internal TaskItem Current;

	#endregion Instance Fields

	#region Instance Properties

	/// <summary>
	/// Assigning an item also records its group, which DispatchWork reads to charge running time.
	/// Assigning null clears both.
	/// </summary>
	public TaskItem CurrentItem
	{
		set
		{
			Group = (Current = value) != null ? value.group : null;
		}
	}

	#endregion Instance Properties

	#region Methods

	/// <summary>
	/// Waits on the pool lock in 50 ms slices until Current is set. It quits on request or after 30
	/// seconds without work, counted from the start or from the last finished item. The item runs
	/// outside the lock. ReturnThread then clears Current and may assign the next item before this
	/// loop checks again.
	/// </summary>
	public override void Execute(RunContext unit)
	{
		TaskPool.IsWorkerThread = true;

		var lck = ((TaskPool)unit.State).SyncLock;
		var exitTime = PlatformInfo.ElapsedMilliseconds + 30000;

		while (true)
		{
			lck.Enter();
			TaskItem item;

			try
			{
				while (Current == null)
				{
					if (unit.QuitRequested || (PlatformInfo.ElapsedMilliseconds > exitTime))
					{
						return;
					}

					lck.Wait(50);
				}
				item = Current;
			}
			finally
			{
				lck.Exit();
			}
			TaskPool pool;

			// Stops if the pool state has been detached from the job.
			if ((pool = (TaskPool)unit.State) == null)
			{
				return;
			}

			item.Run();
			exitTime = PlatformInfo.ElapsedMilliseconds + 30000;
			pool.ReturnThread(unit.Job);
		}
	}

	protected override void ReleaseResources()
	{
		Current = null;
		Group = null;
		base.ReleaseResources();
	}
	#endregion Methods

	#region Constructors

	public WorkerThread()
	{
	}

	#endregion Constructors
}

/// <summary>
/// Wraps a delegate as a named work builder with a priority.
/// </summary>
internal sealed class ResultOperation<T0, T1> : WorkFactory<T0, T1>
{
	private readonly WorkCallback<T0, T1> _callback;

	public override T1 Evaluate(T0 input)
	{
		return _callback(input);
	}

	internal ResultOperation(string name, WorkCallback<T0, T1> callback, JobPriority priority)
			: base(name, priority)
	{
		_callback = callback;
	}
}

internal sealed class ActionOperation<T0> : JobFactory<T0>
{
	private readonly JobStartHandler<T0> _callback;

	public override void Evaluate(T0 input)
	{
		_callback(input);
	}

	internal ActionOperation(string name, JobStartHandler<T0> callback, JobPriority priority)
			: base(name, priority)
	{
		_callback = callback;
	}
}

internal static class OperationExtensions
{
	[Configure]
	[Releases]
	public static OperationMonitor ToSequence(this Drawing operation)
	{
		return new OperationMonitor(operation);
	}
}

internal static class OperationRepeatExtensions
{
	public static IProgress Repeat(this IProgress progress, int count)
	{
		return new ProgressThrottle(progress, count);
	}
}

/// <summary>
/// Base for file operations that can be chained, cancelled and turned back into configuration.
/// </summary>
internal abstract class Operation : DisposableBase, Drawing, Disposable, IDisposableResource, IDisposable, IOperationSource, IDescribable, IFactory
{
	#region Instance Fields

	/// <summary>
	/// Volatile, so a Cancel made on another thread is seen by loops that poll IsCancelled.
	/// </summary>
	private volatile bool _cancelled;

	#endregion Instance Fields

	#region Properties

	public abstract string Name
	{
		get;
	}

	public static IBinder<Drawing> Registry
	{
		get
		{
			return OperationFactory.Instance.GetInstance();
		}
	}

	public bool IsCancelled
	{
		get
		{
			return _cancelled;
		}
	}

	public virtual int Priority
	{
		get
		{
			return 100;
		}
	}

	#endregion Properties

	#region Methods

	public abstract ConfigValue ToConfig();

	[Exposed]
	protected abstract void RunCore(IProgress progress);

	[Factory]
	[Configure]
	public static Drawing CreateChecksum(FilePath file)
	{
		return new Md5Operation(file);
	}

	[Factory]
	[Configure]
	public static Drawing CreateCopy(FilePath file, FilePath target, bool resume = false, bool timestamp = false, bool manyFiles = true)
	{
		return new CopyOperation(file, target, resume, timestamp, manyFiles);
	}

	[Factory]
	[Configure]
	public static Drawing CreateDelete(FilePath file)
	{
		return new DeleteOperation(file);
	}

	/// <summary>
	/// A null partner returns this operation unchanged. Otherwise both go into a new parallel
	/// container, with this one first in its list.
	/// </summary>
	public virtual Drawing ThenParallel(Drawing other)
	{
		if (other == null)
		{
			return this;
		}

		var parallel = new ParallelOperation("Parallel");
		parallel.Operations.Add(this);
		parallel.Operations.Add(other);

		return parallel;
	}

	public virtual void Cancel()
	{
		_cancelled = true;
	}

	/// <summary>
	/// Failures inside RunCore are reported to the progress sink instead of being thrown.
	/// </summary>
	public void Execute(IProgress progress)
	{
		var exception = SafeInvoker<IProgress>.InvokeSafely("Operation.Run", RunCore, progress);

		if (exception == null)
		{
			return;
		}

		progress.ReportError(exception);
	}

	public virtual Drawing ThenSequential(Drawing other)
	{
		if (other == null)
		{
			return this;
		}

		var sequential = new SequentialOperation("Sequential");
		sequential.Operations.Add(this);
		sequential.Operations.Add(other);

		return sequential;
	}

	[Hook]
	public virtual void Accept(ErrorCollector collector)
	{
	}

	/// <summary>
	/// Clamps to 0..100, multiplies by 21474836 and never returns less than 1. For example, 50
	/// gives 1073741800, 0 or a negative gives 1, and 150 gives 2147483600.
	/// </summary>
	internal static int ToPercent(int percent)
	{
		return MathUtil.Max(1, MathUtil.Clamp(percent, 0, 100) * 21474836);
	}

	#endregion Methods

	#region Constructors

	protected Operation()
			: base(false)
	{
	}

	#endregion Constructors
}

/// <summary>
/// Builds the configuration schema for each operation kind and rebuilds operations from
/// configuration values.
/// </summary>
internal sealed class OperationFactory : ConfiguratorObject<Drawing>
{
	#region Static Fields

	internal static readonly SingletonBase<OperationFactory> Instance = new DefaultSingleton<OperationFactory>();

	#endregion Static Fields

	#region Instance Fields

	internal readonly ClassType ChecksumType;

	internal readonly ClassType CopyType;

	internal readonly ClassType DeleteType;

	internal readonly ClassType ParallelType;

	internal readonly ClassType SequentialType;

	private readonly ClassType _baseType;

	#endregion Instance Fields

	#region Properties

	public override ConfigType Schema
	{
		get
		{
			return _baseType;
		}
	}

	#endregion Properties

	#region Methods

	/// <summary>
	/// Picks the kind by the value's type. Container entries that fail to rebuild are skipped, and
	/// a container left with no children is disposed and null is returned. Unrecognized types go to
	/// the base implementation.
	/// </summary>
	protected override Drawing Deserialize(ConfigValue value)
	{
		var type = value.ValueType;

		if (type == SequentialType)
		{
			var list = value.GetChild("operations", false).Elements;
			var sequential = new SequentialOperation(value.GetString("name", false));
			var added = false;

			for (var i = 0; (i < list.Count); i++)
			{
				var operation = FromValue(list.GetAt(i));

				if (operation != null)
				{
					sequential.AddOperation(operation);
					added = true;
				}
			}

			if (!added)
			{
				sequential.Dispose();

				return null;
			}

			return sequential;
		}

		if (type == ParallelType)
		{
			var list = value.GetChild("operations", false).Elements;
			var parallel = new ParallelOperation(value.GetString("name", false));
			var added = false;

			for (var i = 0; (i < list.Count); i++)
			{
				var operation = FromValue(list.GetAt(i));

				if (operation != null)
				{
					parallel.AddOperation(operation);
					added = true;
				}
			}

			if (!added)
			{
				parallel.Dispose();

				return null;
			}

			return parallel;
		}

		if (type == ChecksumType)
		{
			return Operation.CreateChecksum(value.GetPath("file", false));
		}

		if (type == DeleteType)
		{
			return Operation.CreateDelete(value.GetPath("file", false));
		}

		if (type == CopyType)
		{
			var file = value.GetPath("file", false);
			var target = value.GetPath("target", false);
			var resume = value.GetBool("resume");
			var timestamp = value.GetBool("timestamp");
			var many = value.GetBool("many");

			return Operation.CreateCopy(file, target, resume, timestamp, many);
		}

		return base.Deserialize(value);
	}

	#endregion Methods

	#region Constructors

	[Constructor]
	public OperationFactory()
	{
		// The base type is abstract and bound to this factory. Each concrete type extends it:
		// containers hold an array of base values and a default name, and copy defaults to resume
		// and timestamp off and many on.
		_baseType = ClassType.NewBuilder("Tinman.Operation", DiagnosticsModule.Instance).Abstract().Factory(this).Build();
		SequentialType = ClassType.NewBuilder("Tinman.Operation.Sequential", DiagnosticsModule.Instance).Extends(_baseType)
				.Field("operations", _baseType.ToArray(), null).Field("name", ConfigType.String, ConfigValue.NewString("Sequential"), null).Build();
		ParallelType = ClassType.NewBuilder("Tinman.Operation.Parallel", DiagnosticsModule.Instance).Extends(_baseType)
				.Field("operations", _baseType.ToArray(), null).Field("name", ConfigType.String, ConfigValue.NewString("Parallel"), null).Build();
		ChecksumType = ClassType.NewBuilder("Tinman.Operation.Checksum", DiagnosticsModule.Instance).Extends(_baseType)
				.Field("file", ConfigType.Path, "# != null").Build();
		DeleteType = ClassType.NewBuilder("Tinman.Operation.Delete", DiagnosticsModule.Instance).Extends(_baseType)
				.Field("file", ConfigType.Path, "# != null").Build();
		CopyType = ClassType.NewBuilder("Tinman.Operation.Copy", DiagnosticsModule.Instance).Extends(_baseType)
				.Field("file", ConfigType.Path, "# != null").Field("target", ConfigType.Path, "# != null")
				.Field("resume", ConfigType.Bool, ConfigValue.FalseValue, null).Field("timestamp", ConfigType.Bool, ConfigValue.FalseValue, null)
				.Field("many", ConfigType.Bool, ConfigValue.TrueValue, null).Build();
	}

	#endregion Constructors
}

/// <summary>
/// Copies one file, or every file matched by a wildcard, collecting failures and reporting them
/// together at the end.
/// </summary>
internal sealed class CopyOperation : Operation
{
	#region Static Fields

	public static readonly LogChannel CopyTypeInfo = LogFactory.Get("Tinman.Core.Threading.Operations.Operation_Copy");

	#endregion Static Fields

	#region Instance Fields

	private IIndexedList<ErrorInfo> _exceptions;

	private readonly bool _multiFile;

	private readonly bool _resume;

	private FilePath _file;

	private FilePath _target;

	private readonly bool _timestamp;

	#endregion Instance Fields

	#region Properties

	public override string Name
	{
		get
		{
			return "Copy";
		}
	}

	#endregion Properties

	#region Methods
	public override ConfigValue ToConfig()
	{
		return OperationFactory.Instance.GetInstance().CopyType.GetPrototype().NewInstance().SetPath("file", _file).SetPath("target", _target)
				.SetBool("resume", _resume).SetBool("timestamp", _timestamp).SetBool("many", _multiFile).Resolve(this);
	}

	protected override void ReleaseResources()
	{
		_file = null;
		_target = null;
		_exceptions = null;
		base.ReleaseResources();
	}

	/// <summary>
	/// In multi-file mode with wildcards, matches are listed in the pattern's parent directory, and
	/// a missing parent ends the run with nothing reported. A listing error is recorded and the run
	/// continues with no files.
	/// </summary>
	protected override void RunCore(IProgress progress)
	{
		FilePath[] files;

		if (_multiFile && _file.HasWildcards)
		{
			var file = _file.GetParent();

			try
			{
				if ((file == null) || !PathExtensions.IsDirectory(file))
				{
					return;
				}

				files = PathExtensions.ListFiles(file, _file.Name, true);
			}
			catch (ArchiveIoException ex)
			{
				var exceptionResult = ex.Info;
				_exceptions.Add(exceptionResult);

				if (Logger.IsDebug(CopyTypeInfo))
				{
					Logger.Debug(CopyTypeInfo, exceptionResult);
				}

				files = new FilePath[0];
			}
		}
		else
		{
			files = new FilePath[1];
			files[0] = _file;
		}
		// In multi-file mode the target is the destination directory. Otherwise it names the
		// destination file, so its parent is the directory to create.
		var targetFiles = _target;

		if (!_multiFile)
		{
			targetFiles = targetFiles.GetParent();
		}

		// The directory is created only when there is something to copy and the path is not an
		// existing file.
		if ((files.Length != 0) && !PathExtensions.IsFile(targetFiles))
		{
			PathExtensions.CreateDirectory(targetFiles);
		}

		FilePath[] maps;

		if (_multiFile)
		{
			maps = new FilePath[files.Length];

			for (var num = 0; (num < files.Length); num++)
			{
				maps[num] = targetFiles.Child(files[num].Name);
			}
		}
		else
		{
			maps = new FilePath[1];
			maps[0] = _target;
		}
		var threads = new ArrayList<FileCopyOperation>(12);
		// The first pass measures every file, and only files measured without error are copied in
		// the second pass. Both passes stop once the operation is cancelled.
		for (var i = 0; (i < files.Length) && !IsCancelled; i++)
		{
			var myState = new FileCopyOperation(files[i], maps[i], _resume, _timestamp, progress);
			var exception = SafeInvoker<Drawing>.InvokeSafely("Operation_Copy.DoRun", myState.Measure, this);

			if (exception == null)
			{
				threads.Add(myState);
				continue;
			}

			_exceptions.Add(exception);
			if (!Logger.IsDebug(CopyTypeInfo))
			{
				continue;
			}

			Logger.Debug(CopyTypeInfo, exception);
		}
		for (var i = 0; (i < threads.Length) && !IsCancelled; i++)
		{
			var exception = SafeInvoker<Drawing>.InvokeSafely("Operation_Copy.DoRun", threads.GetAt(i).Copy, this);

			if (exception == null)
			{
				continue;
			}

			_exceptions.Add(exception);

			if (!Logger.IsDebug(CopyTypeInfo))
			{
				continue;
			}

			Logger.Debug(CopyTypeInfo, exception);
		}
		// No errors means nothing is reported. One error is reported as is, and several are
		// wrapped in one combined error.
		if (_exceptions.Length == 0)
		{
			return;
		}

		if (_exceptions.Length == 1)
		{
			progress.ReportError(_exceptions.GetAt(0));

			return;
		}

		progress.ReportError(ErrorInfo.Create("Operation_Copy.DoRun", "One or more copy jobs have failed.", _exceptions));
	}

	#endregion Methods

	#region Constructors

	internal CopyOperation(FilePath file,
												FilePath target,
												bool resume,
												bool timestamp,
												bool manyFiles)
	{
		_file = file;
		_target = target;
		_resume = resume;
		_timestamp = timestamp;
		_multiFile = manyFiles;

		_exceptions = new ArrayList<ErrorInfo>(12);
	}

	#endregion Constructors
}
