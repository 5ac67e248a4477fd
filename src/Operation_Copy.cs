/*
 * Runs file jobs (copying with resume, deleting by wildcard, flushing, writing an MD5 checksum
 * file) and composite jobs that run child operations either in order or side by side. Composite
 * operations add each child's weight, from Operation.ToPercent of its Priority, to their progress
 * total. They then hand each child a progress wrapper built with that same weight.
 * ParallelOperation pushes its children through a shared ParallelScheduler, which wraps each child
 * in a SubOperationTask job, tracks at most two jobs at a time and routes their errors to a
 * ProgressAggregator. OperationMonitor runs one operation on a background job that reports into a
 * ProgressCounter, and its Poll turns those counts into a percentage, elapsed time and a time
 * estimate.
 */
using System;

internal sealed class FileCopyOperation
{
	private readonly IProgress progress;

	/// <summary>
	/// When true, the target is opened with FileFlags.Support instead of Create, and copying
	/// continues from the target's current length rather than from zero.
	/// </summary>
	private readonly Boolean resume;

	private readonly FilePath source;

	private readonly FilePath target;

	private readonly Boolean preserveTimestamp;

	internal FileCopyOperation(FilePath from, FilePath to, Boolean resume, Boolean keep, IProgress progress)
	{
		this.progress = progress;
		this.resume = resume;
		this.preserveTimestamp = keep;
		this.source = from;
		this.target = to;
	}

	[Exposed]
	public void Measure(Drawing a)
	{
		using (FileHandle fileContent = PathExtensions.CreateFile(this.source, FileFlags.Read))
		{
			this.progress.AddTotal(fileContent.GetLength());
		}
	}

	[Exposed]
	public void Copy(Drawing a)
	{
		// Copying a file onto itself is skipped, but its length is still counted as done so that
		// the total added by Measure is reached.
		if (this.source.Normalized.Equals(this.target.Normalized) == true)
		{
			using (FileHandle fileContent = PathExtensions.CreateFile(this.source, FileFlags.Read))
			{
				this.progress.AddDone(fileContent.GetLength());
			}

			return;
		}

		Int64 timestamp;

		// The source timestamp is read up front so it can be set on the target after the data is
		// committed. The value 0 is never written, because SetTimestamp runs only when
		// preserveTimestamp is true.
		if (this.preserveTimestamp == true)
		{
			using (FileHandle fileContent = PathExtensions.CreateFile(this.source, FileFlags.Read))
			{
				timestamp = fileContent.GetTimestamp();
			}
		}
		else
		{
			timestamp = 0L;
		}

		// The first flush happens after 104857600 bytes (100 MiB) or 60 seconds, whichever comes
		// first. Later flushes use the smaller limits of 5 MiB or 5 seconds, which are set inside
		// the loop.
		Int64 onePercentThreshold = 104857600L;
		Int64 threshold = Clock.Milliseconds + 60000L;
		const Int32 TransferBlockSize = 256 * 1024;

		FileHandle targetFile = PathExtensions.CreateFile(this.target, (this.resume == true ? FileFlags.Support : FileFlags.Create) | FileFlags.Share);

		using (BinaryStream targetStream = targetFile.OpenWriteStream(TransferBlockSize, true))
		{
			// On resume, the bytes already in the target are counted as done and both streams
			// start there. For example, a 40 MB partial target gives an offset of 40 MB, so only
			// the rest of the source is read.
			Int64 offset = (this.resume == true) ? targetStream.Length : 0L;
			this.progress.AddDone(offset);
			targetStream.Position = offset;

			BinaryStream sourceStream = PathExtensions.OpenStream(this.source, FileFlags.Sequential, TransferBlockSize);

			try
			{
				// The source position is set before the read-ahead wrapper is created, so
				// read-ahead begins at the resume offset.
				sourceStream.Position = offset;
				sourceStream = sourceStream.ReadAhead(TransferBlockSize, 8);

				using (ByteBuffer transferBlock = ByteBuffer.Allocate(TransferBlockSize))
				{
					while (true)
					{
						Int64 bytesRead = sourceStream.Read(transferBlock.Rewind());

						// Cancellation only breaks the loop, so the partial data is still
						// committed below. A later run with resume set then continues from its
						// end.
						if (bytesRead == 0L || a.IsCancelled == true)
						{
							break;
						}

						onePercentThreshold -= bytesRead;
						targetStream.Write(transferBlock.Flip());
						this.progress.AddDone(bytesRead);

						Int64 now;

						// Whichever limit is reached first triggers a flush and restarts both
						// limits. For example, after the first flush, 20 blocks of 256 KiB (5 MiB)
						// bring onePercentThreshold to 0 and cause the next flush even if fewer
						// than 5 seconds have passed.
						if ((now = Clock.Milliseconds) > threshold || onePercentThreshold <= 0L)
						{
							onePercentThreshold = 5242880L;
							threshold = now + 5000L;

							targetStream.Flush();
						}
					}

					// Commit runs only after the loop, whether the loop ended at the end of the
					// source or on cancellation, and the timestamp is applied after the commit.
					targetStream.Commit();

					if (this.preserveTimestamp == true)
					{
						targetFile.SetTimestamp(timestamp);
					}
				}
			}
			finally
			{
				sourceStream.Dispose();
			}
		}
	}
}

/// <summary>
/// Deletes one file, or every file in the parent directory whose name matches a wildcard pattern,
/// counting one progress unit per file.
/// </summary>
internal sealed class DeleteOperation : Operation
{
	private FilePath path;

	internal DeleteOperation(FilePath path) : base()
	{
		this.path = path;
	}

	public override ConfigValue ToConfig()
	{
		return OperationFactory.Instance.GetInstance().DeleteType.GetPrototype().NewInstance().SetPath("file", this.path).Resolve(this);
	}

	public override String Name => "Delete";

	/// <summary>
	/// Priority is the weight that composite operations pass to Operation.ToPercent when sizing
	/// this operation's share of their progress.
	/// </summary>
	public override Int32 Priority => 1;

	protected override void ReleaseResources()
	{
		this.path = null;

		base.ReleaseResources();
	}

	protected override void RunCore(IProgress progress)
	{
		FilePath[] files;

		// With wildcards, the path's name is used as the pattern and matched in the parent
		// directory. A missing parent, or a parent that is not a directory, ends the run with no
		// progress and no error.
		if (this.path.HasWildcards == true)
		{
			FilePath parent = this.path.GetParent();

			if (parent == null)
			{
				return;
			}

			try
			{
				if (PathExtensions.IsDirectory(parent) == false)
				{
					return;
				}

				files = PathExtensions.ListFiles(parent, this.path.Name, true);
			}
			catch (ArchiveIoException x)
			{
				if (global::Logger.IsEnabled(DeleteOperation.Logger) == true)
				{
					global::Logger.Warn(DeleteOperation.Logger, x);
				}

				return;
			}
		}
		else
		{
			files = new FilePath[] { this.path };
		}

		// Each file counts as done whether or not its deletion succeeded, since failures are only
		// logged, so progress always reaches the total.
		progress.AddTotal(files.Length);

		foreach (FilePath file in files)
		{
			try
			{
				PathExtensions.DeleteFile(file);
			}
			catch (ArchiveIoException ex)
			{
				if (global::Logger.IsEnabled(DeleteOperation.Logger) == true)
				{
					global::Logger.Warn(DeleteOperation.Logger, ex);
				}
			}

			progress.AddDone(1L);
		}
	}

	public static readonly LogChannel Logger = LogFactory.GetChannel("Solvedex.Core.Threading.Operations.Operation_Delete");
}

internal sealed class FlushOperation : Operation
{
	private FlushTarget target;

	private TaskItemVoid flushTask;

	public override ConfigValue ToConfig()
	{
		return ConfigValue.EmptyValue;
	}

	public override String Name => "Flush";

	public override Int32 Priority => 1;

	/// <summary>
	/// Completes the pending flush task so that a RunCore blocked in Finish can return. The field
	/// is copied into a local first because RunCore clears it when done.
	/// </summary>
	public override void Cancel()
	{
		base.Cancel();

		TaskItemVoid task;

		if ((task = this.flushTask) == null)
		{
			return;
		}

		task.Complete();
	}

	protected override void ReleaseResources()
	{
		this.target = null;
		this.flushTask = null;

		base.ReleaseResources();
	}

	protected override void RunCore(IProgress progress)
	{
		progress.AddTotal(1L);

		this.flushTask = IOUtils.CreateFlushTask(true).Schedule(this.target, null, null, null);

		try
		{
			// A failed flush is reported as an error, but the one progress unit is still marked
			// done below.
			this.flushTask.Finish(false);
		}
		catch (TaskFailedException ex)
		{
			progress.ReportError(ex.Info);
		}

		this.flushTask = null;

		progress.AddDone(1L);
	}
}

internal sealed class Md5Operation : Operation
{
	private FilePath path;

	internal Md5Operation(FilePath path) : base()
	{
		this.path = path;
	}

	public override ConfigValue ToConfig()
	{
		return OperationFactory.Instance.GetInstance().ChecksumType.GetPrototype().NewInstance().SetPath("file", this.path).Resolve(this);
	}

	public override String Name => "MD5";

	public override Int32 Priority => 10;

	/// <summary>
	/// An error message is added when the path is not an existing file. When the check itself
	/// throws an I/O error, the exception's message is added instead.
	/// </summary>
	public override void Accept(ErrorCollector collector)
	{
		Boolean notDirectory;

		try
		{
			notDirectory = (PathExtensions.IsFile(this.path) == false);
		}
		catch (ArchiveIoException ex)
		{
			collector.Add(ConfigMessageFactory.FromMessage(ex.Message, ConfigMessageKind.Error));

			return;
		}

		if (notDirectory == true)
		{
			collector.Add(ConfigMessageFactory.FromPath(this.path, ConfigMessageKind.Error));
		}
	}

	protected override void ReleaseResources()
	{
		this.path = null;

		base.ReleaseResources();
	}

	protected override void RunCore(IProgress progress)
	{
		try
		{
			// A null path, or one that is not a file, ends the run without progress or error.
			if ((this.path == null) || (PathExtensions.IsFile(this.path) == false))
			{
				return;
			}

			using (BinaryStream fileStream = PathExtensions.OpenStream(this.path, FileFlags.Sequential, 64 * 1024).ReadAhead(64 * 1024, 16))
			{
				Int64 dataSize = fileStream.Length;

				// One extra unit is reserved for writing the checksum file, so progress reaches
				// the end only after that write.
				progress.AddTotal(dataSize + 1L);

				IByteStream md5Algorithm = BlockProcessorBase.Create().Copy();

				using (ByteBuffer transferBlock = ByteBuffer.Allocate(256 * 1024))
				{
					while (this.IsCancelled == false)
					{
						Int32 bytesRead = StreamExtensions.ReadAllEntries(fileStream, transferBlock.Rewind());

						if (bytesRead == 0)
						{
							break;
						}

						md5Algorithm.UpdateWith(transferBlock.Flip());

						// Done is capped at the bytes still expected, so a file that grows while
						// being read cannot push progress past the length seen at open. For
						// example, with 300 KiB expected, reads of 256 KiB and 44 KiB add exactly
						// those amounts, and any further bytes add 0.
						progress.AddDone(MathUtil.Min(dataSize, bytesRead));

						dataSize = MathUtil.Max(0L, dataSize - bytesRead);
					}
				}

				// The digest is taken before the cancellation check. A cancelled run writes no
				// file and leaves the last unit undone.
				SByte[] md5 = md5Algorithm.ToByteArray(null, 0);

				if (this.IsCancelled == true)
				{
					return;
				}

				CharArrayBuilder byteList = new CharArrayBuilder(32);

				// The 16 digest bytes become 32 hex characters, followed by " *" and the file
				// name, which is the line format md5sum uses for binary files.
				for (Int32 k = 0; k < 16; ++k)
				{
					byteList.Append(StringUtil.ToHex(md5[k]));
				}

				byteList.Append(" *");
				byteList.Append(this.path.Name);

				// The line is written in Windows-1252 to the path returned by RemoveExtension('.')
				// with ".md5" appended.
				PathExtensions.WriteAllText(this.path.RemoveExtension('.').AppendText(".md5"), byteList.ToString(), SingleByteEncoding.Windows1252, false);

				progress.AddDone(1L);
			}
		}
		catch (ArchiveIoException ex)
		{
			// I/O errors from any step above are reported through progress rather than thrown.
			progress.ReportError(ex.Info);
		}
	}
}

/// <summary>
/// Runs its child operations concurrently through a static scheduler holder and reports their
/// combined errors.
/// </summary>
internal sealed class ParallelOperation : Operation
{
	private String name;

	[Borrowed]
	internal IIndexedList<Drawing> Operations;

	internal ParallelOperation(String name) : base()
	{
		this.name = name;
		this.Operations = new ArrayList<Drawing>(12);
	}

	public override ConfigValue ToConfig()
	{
		return OperationFactory.Instance.GetInstance().ParallelType.GetPrototype().NewInstance().SetChild("operations", Operation.Registry.ToConfig(this.Operations)).SetString("name", this.name).Resolve(this);
	}

	public override String Name => this.name;

	/// <summary>
	/// Null is ignored; otherwise the child is appended, and this instance is returned so calls can
	/// be chained.
	/// </summary>
	public override Drawing ThenParallel(Drawing other)
	{
		if (other == null)
		{
			return this;
		}

		this.Operations.Add(other);

		return this;
	}

	/// <summary>
	/// Cancellation is passed on to every child in the list, including those already handed to the
	/// scheduler.
	/// </summary>
	public override void Cancel()
	{
		base.Cancel();

		IIndexedList<Drawing> operations;

		if ((operations = this.Operations) == null)
		{
			return;
		}

		Int32 count;

		for (count = 0; count < operations.Length; ++count)
		{
			operations.GetAt(count).Cancel();
		}
	}

	public override void Accept(ErrorCollector collector)
	{
		for (Int32 k = 0; k < this.Operations.Length; ++k)
		{
			collector.Add(k, (IDescribable)this.Operations.GetAt(k));
		}
	}

	/// <summary>
	/// Children are disposed here together with the list.
	/// </summary>
	protected override void ReleaseResources()
	{
		if (this.Operations != null)
		{
			DisposableHelper<Drawing>.DisposeList(this.Operations);

			this.Operations = null;
		}

		this.name = null;

		base.ReleaseResources();
	}

	protected override void RunCore(IProgress progress)
	{
		ParallelScheduler scheduler = ParallelOperation.Scheduler.GetInstance();

		// The aggregator shares the scheduler's Gate, so error additions are serialized with the
		// scheduler's job bookkeeping. It forwards progress to the caller's progress unchanged.
		ProgressAggregator operation = new ProgressAggregator(scheduler.Gate, progress);

		for (Int32 i = 0; i < this.Operations.Length; ++i)
		{
			operation.AddTotal(Operation.ToPercent(this.Operations.GetAt(i).Priority));
		}

		// Enqueue blocks until the scheduler has a free slot, so children start in list order as
		// earlier ones finish. Once cancelled, no further children are queued, but DrainFor below
		// still waits for those already started.
		for (Int32 j = 0; j < this.Operations.Length; ++j)
		{
			if (this.IsCancelled == true)
			{
				break;
			}

			Drawing core = this.Operations.GetAt(j);

			scheduler.Enqueue(core, operation);
		}

		scheduler.DrainFor(operation);

		ErrorInfo error;

		// With no errors the method returns quietly; a single error is passed on as is, and
		// several errors are combined by the aggregator's Error property.
		if ((error = operation.Error) == null)
		{
			return;
		}

		progress.ReportError(error);
	}

	internal void AddOperation([Borrowed] Drawing operation)
	{
		this.Operations.Add(operation);
	}

	/// <summary>
	/// Being static, this holder is common to all ParallelOperation instances, so their children
	/// compete for the same job limit.
	/// </summary>
	private static readonly SingletonBase<ParallelScheduler> Scheduler = new DefaultSingleton<ParallelScheduler>();
}

/// <summary>
/// Collects errors from the parallel children of one run while passing their progress straight to
/// the parent's progress.
/// </summary>
internal sealed class ProgressAggregator : IProgress
{
	private readonly IIndexedList<ErrorInfo> errors;

	private readonly ThreadLock gate;

	private readonly IProgress progress;

	internal ProgressAggregator(ThreadLock gate, IProgress progress)
	{
		this.gate = gate;
		this.progress = progress;
		this.errors = new ArrayList<ErrorInfo>(12);
	}

	public Boolean HasErrors
	{
		get
		{
			this.gate.Lock();

			try
			{
				return this.errors.Length > 0;
			}
			finally
			{
				this.gate.Unlock();
			}
		}
	}

	/// <summary>
	/// Read without taking the gate. RunCore calls it only after DrainFor has joined the jobs
	/// reporting here.
	/// </summary>
	internal ErrorInfo Error
	{
		get
		{
			if (this.errors.Length == 0)
			{
				return null;
			}

			if (this.errors.Length == 1)
			{
				return this.errors.GetAt(0);
			}

			return ErrorInfo.Create("Operation_Parallel_Progress.GetError", "One or more suboperations have failed!", this.errors);
		}
	}

	public void ReportError(ErrorInfo error)
	{
		this.gate.Lock();

		try
		{
			this.errors.Add(error);
		}
		finally
		{
			this.gate.Unlock();
		}
	}

	/// <summary>
	/// Progress calls take no lock and go directly to the wrapped progress.
	/// </summary>
	public void AddDone(Int64 size)
	{
		this.progress.AddDone(size);
	}

	public void AddTotal(Int64 size)
	{
		this.progress.AddTotal(size);
	}
}

/// <summary>
/// Runs one child operation on a scheduler job. It also keeps the progress the child reports to,
/// which the scheduler uses to find the job's owner and route its error.
/// </summary>
internal sealed class SubOperationTask : DisposableBase, IWorkItem, Disposable, IDisposableResource, IDisposable
{
	[Borrowed]
	internal Drawing Work;

	internal IProgress Progress;

	internal SubOperationTask([Borrowed] Drawing operation, IProgress progress2) : base(false)
	{
		this.Work = operation;
		this.Progress = progress2;
	}

	public void Begin()
	{
		Drawing core;

		if ((core = this.Work) != null)
		{
			core.Cancel();
		}
	}

	public void Execute(RunContext context)
	{
		// The child gets a progress wrapper built by Repeat with the child's weight, the same
		// amount its parent added to the total for it.
		this.Work.Execute(OperationRepeatExtensions.Repeat(this.Progress, Operation.ToPercent(this.Work.Priority)));
	}

	public void Prepare()
	{
	}

	/// <summary>
	/// Releasing the task disposes the child, so once wrapped, the child is owned by the job.
	/// </summary>
	protected override void ReleaseResources()
	{
		if (this.Work != null)
		{
			this.Work.Dispose();

			this.Work = null;
		}

		this.Progress = null;

		base.ReleaseResources();
	}
}

/// <summary>
/// Limits how many child operations run at once and tracks their jobs in a deque guarded by Gate.
/// </summary>
internal sealed class ParallelScheduler : DisposableBase
{
	[Borrowed]
	internal ThreadLock Gate;

	[Borrowed]
	private IDeque<Job> jobs;

	private readonly Int32 maxJobs;

	[Constructor]
	public ParallelScheduler() : base(false)
	{
		this.Gate = new ThreadLock();
		// At most two jobs, or fewer on a single-processor machine.
		this.maxJobs = MathUtil.Min(PlatformInfo.ProcessorCount, 2);

		this.jobs = new Deque<Job>(this.maxJobs);
	}

	protected override void ReleaseResources()
	{
		this.Gate.Lock();

		try
		{
			// Waits under the gate until every tracked job has finished, before the deque and the
			// gate are disposed.
			WaitUntil(0);
		}
		finally
		{
			this.Gate.Unlock();
		}

		if (this.jobs != null)
		{
			DisposableHelper<Job>.DisposeAll(this.jobs);

			this.jobs = null;
		}

		if (this.Gate != null)
		{
			this.Gate.Dispose();

			this.Gate = null;
		}

		base.ReleaseResources();
	}

	/// <summary>
	/// Must be called with Gate held. Each round checks every tracked job once without blocking:
	/// finished jobs are removed and their errors passed to their own progress, and unfinished ones
	/// go to the back. It returns false if the scheduler is no longer started; otherwise it waits
	/// up to 50 ms on Gate and repeats until at most the given number of jobs remain.
	/// </summary>
	private Boolean WaitUntil(Int32 after)
	{
		while (this.jobs.Length > after)
		{
			Int32 count = this.jobs.Length;

			while (count-- > 0)
			{
				Job task = this.jobs.RemoveFirst();

				if (task.Join(false) == true)
				{
					ErrorInfo taskError;

					if ((taskError = task.Error) != null)
					{
						((SubOperationTask)task.Work).Progress.ReportError(taskError);
					}
				}
				else
				{
					this.jobs.AddLast(task);
				}
			}

			if (StateExtensions.IsStarted(this) == false)
			{
				return false;
			}

			this.Gate.Wait(50);
		}

		return true;
	}

	/// <summary>
	/// Waits for every job whose progress is the given one. Under the gate, it takes out this
	/// caller's jobs, reaps and disposes other finished jobs, and leaves the rest. Then, without
	/// the gate, it joins its own jobs, disposes them and reports their errors to the caller,
	/// repeating until a pass finds none of the caller's jobs left.
	/// </summary>
	internal void DrainFor(IProgress operation)
	{
		IDeque<Job> finishing = new Deque<Job>(12);

		for (; ; )
		{
			this.Gate.Lock();

			Int32 count;

			Job task;

			try
			{
				finishing.Clear();

				count = this.jobs.Length;

				while (count-- > 0)
				{
					task = this.jobs.RemoveFirst();

					if (((SubOperationTask)task.Work).Progress == operation)
					{
						finishing.AddLast(task);
					}
					else if (task.Join(false) == true)
					{
						ErrorInfo taskError;

						if ((taskError = task.Error) != null)
						{
							((SubOperationTask)task.Work).Progress.ReportError(taskError);
						}

						task.Dispose();
					}
					else
					{
						this.jobs.AddLast(task);
					}
				}
			}
			finally
			{
				this.Gate.Unlock();
			}

			if (finishing.Length == 0)
			{
				break;
			}

			do
			{
				task = finishing.RemoveFirst();

				{
					ErrorInfo error;

					try
					{
						// Joining outside the lock lets other threads enqueue and reap jobs while
						// this thread blocks.
						task.Join(true);

						error = task.Error;
					}
					finally
					{
						task.Dispose();
					}

					if (error != null)
					{
						operation.ReportError(error);
					}
				}
			} while (finishing.Length > 0);
		}
	}

	internal void Enqueue([Borrowed] Drawing core, IProgress progress2)
	{
		Job parallelTask;

		this.Gate.Lock();

		try
		{
			// With maxJobs 2, this waits until at most one job is tracked. A false result means
			// the scheduler is stopping, and the child is then neither wrapped nor started.
			if (!WaitUntil(this.maxJobs - 1))
			{
				return;
			}

			SubOperationTask data = new SubOperationTask(core, progress2);

			parallelTask = Job.Create(TextBuilder.Concat("Operation_Parallel/", core.Name), data, this, RunFlags.Continues);
			this.jobs.Add(parallelTask);
		}
		finally
		{
			this.Gate.Unlock();
		}

		// The job is started only after the gate is released.
		parallelTask.Start();
	}
}

internal sealed class SequentialOperation : Operation
{
	private String name;

	[Borrowed]
	internal IIndexedList<Drawing> Operations;

	internal SequentialOperation(String name) : base()
	{
		this.name = name;
		this.Operations = new ArrayList<Drawing>(12);
	}

	public override ConfigValue ToConfig()
	{
		return OperationFactory.Instance.GetInstance().SequentialType.GetPrototype().NewInstance().SetChild("operations", Operation.Registry.ToConfig(this.Operations)).SetString("name", this.name).Resolve(this);
	}

	public override String Name => this.name;

	/// <summary>
	/// Cancellation is passed on to every child in the list.
	/// </summary>
	public override void Cancel()
	{
		base.Cancel();

		IIndexedList<Drawing> operations;

		if ((operations = this.Operations) == null)
		{
			return;
		}

		Int32 count;

		for (count = 0; count < operations.Length; ++count)
		{
			operations.GetAt(count).Cancel();
		}
	}

	public override Drawing ThenSequential(Drawing other)
	{
		if (other == null)
		{
			return this;
		}

		this.Operations.Add(other);

		return this;
	}

	public override void Accept(ErrorCollector collector)
	{
		for (Int32 k = 0; k < this.Operations.Length; ++k)
		{
			collector.Add(k, (IDescribable)this.Operations.GetAt(k));
		}
	}

	protected override void ReleaseResources()
	{
		if (this.Operations != null)
		{
			DisposableHelper<Drawing>.DisposeList(this.Operations);

			this.Operations = null;
		}

		this.name = null;

		base.ReleaseResources();
	}

	/// <summary>
	/// Runs the children one at a time on the calling thread, each with its own weight wrapper, and
	/// disposes each one right after it runs, even when it throws. A cancel or a stop request from
	/// progress skips the remaining children, which are then disposed only with the list in
	/// ReleaseResources.
	/// </summary>
	protected override void RunCore(IProgress progress)
	{
		for (Int32 i = 0; i < this.Operations.Length; ++i)
		{
			progress.AddTotal(Operation.ToPercent(this.Operations.GetAt(i).Priority));
		}

		for (Int32 j = 0; j < this.Operations.Length; ++j)
		{
			if (this.IsCancelled == true || progress.ShouldStop == true)
			{
				break;
			}

			Drawing core = this.Operations.GetAt(j);

			try
			{
				core.Execute(OperationRepeatExtensions.Repeat(progress, Operation.ToPercent(core.Priority)));
			}
			finally
			{
				core.Dispose();
			}
		}
	}

	internal void AddOperation([Borrowed] Drawing operation)
	{
		this.Operations.Add(operation);
	}
}

/// <summary>
/// Keeps lock-guarded done and total counts and the last reported error for one running operation,
/// which OperationMonitor.Poll reads.
/// </summary>
internal sealed class ProgressCounter : DisposableBase, IProgress
{
	[Borrowed]
	private ThreadLock sync;

	private ErrorInfo error;

	private Int64 done;

	private Int64 total;

	public ProgressCounter() : base(false)
	{
		this.sync = new ThreadLock();
	}

	public Boolean HasError
	{
		get
		{
			this.sync.Lock();

			try
			{
				return this.error != null;
			}
			finally
			{
				this.sync.Unlock();
			}
		}
	}

	[Synchronized]
	public Pair<Int64, Int64> Counts
	{
		get
		{
			this.sync.Lock();

			try
			{
				// Done is capped at total; for example, done 120 and total 100 gives (100, 100).
				return Pair<Int64, Int64>.Create(MathUtil.Min(this.done, this.total), this.total);
			}
			finally
			{
				this.sync.Unlock();
			}
		}
	}

	[Synchronized]
	public ErrorInfo TakeError()
	{
		this.sync.Lock();

		ErrorInfo result;

		try
		{
			result = this.error;
			this.error = null;
		}
		finally
		{
			this.sync.Unlock();
		}

		return result;
	}

	[Synchronized]
	public void ReportError(ErrorInfo error)
	{
		this.sync.Lock();

		try
		{
			// A later error replaces an earlier one that has not yet been taken.
			this.error = error;
		}
		finally
		{
			this.sync.Unlock();
		}
	}

	[Synchronized]
	public void AddDone(Int64 size)
	{
		this.sync.Lock();

		try
		{
			this.done += size;
		}
		finally
		{
			this.sync.Unlock();
		}
	}

	[Synchronized]
	public void AddTotal(Int64 size)
	{
		this.sync.Lock();

		try
		{
			this.total += size;
		}
		finally
		{
			this.sync.Unlock();
		}
	}

	protected override void ReleaseResources()
	{
		if (this.sync != null)
		{
			this.sync.Dispose();

			this.sync = null;
		}

		this.error = null;

		base.ReleaseResources();
	}
}

/// <summary>
/// Scales one child's progress into factor units on the inner progress, reporting only increases.
/// It never adds to the inner total and has no locking.
/// </summary>
internal sealed class ProgressThrottle : IProgress
{
	private Int64 reported;

	private readonly IProgress inner;

	private readonly Int32 factor;

	private Int64 done;

	private Int64 total;

	internal ProgressThrottle(IProgress operation, Int32 factor)
	{
		this.factor = factor;
		this.inner = operation;
	}

	public Boolean IsCancelled => this.inner.ShouldStop;

	public void ReportError(ErrorInfo error)
	{
		this.inner.ReportError(error);
	}

	public void AddDone(Int64 size)
	{
		this.done += size;

		Update();
	}

	public void AddTotal(Int64 size)
	{
		this.total += size;

		Update();
	}

	private void Update()
	{
		Int64 completeSize;

		if (this.total == 0L)
		{
			completeSize = 0L;
		}
		else
		{
			// Example: with factor 10, total 1000 and done 250, the result is 250 * 10 / 1000 = 2
			// units. The Int128 cast keeps done times factor from overflowing Int64.
			completeSize = (long)((Int128)MathUtil.Min(this.total, this.done) * this.factor / this.total);
		}

		// Growth of total can lower the result. Such drops are ignored rather than reported as
		// negative progress.
		if (completeSize <= this.reported)
		{
			return;
		}

		this.inner.AddDone(completeSize - this.reported);

		this.reported = completeSize;
	}
}

/// <summary>
/// Runs one operation on a background job and turns its ProgressCounter readings into status
/// numbers, which are updated each time Poll is called.
/// </summary>
internal sealed class OperationMonitor : DisposableBase, IOperationStatus
{
	private ErrorInfo error;

	[Borrowed]
	private ThreadLock sync;

	[Borrowed]
	internal Drawing work;

	private Int32 percent;

	[Borrowed]
	internal ProgressCounter Counter;

	private IDeque<BlockLoadJob<Int32, Int64, Int64>> samples;

	private readonly Int32 startTime;

	[Borrowed]
	private Job job;

	private Double elapsed;

	private Double remaining;

	private Double estimate;

	internal OperationMonitor([Borrowed] Drawing operation) : base(false)
	{
		this.work = operation;
		this.Counter = new ProgressCounter();

		this.sync = new ThreadLock();

		this.samples = new Deque<BlockLoadJob<Int32, Int64, Int64>>(12);

		MonitorCallback heartbeatTask = new MonitorCallback();

		this.startTime = PlatformInfo.ElapsedMilliseconds;

		// The job gets this monitor as its state and runs MonitorCallback, which executes the work
		// against Counter.
		this.job = Job.Create(TextBuilder.Concat("RunningOperation/", operation.Name), heartbeatTask, this, RunFlags.Continues);

		this.job.Start();
	}

	public ErrorInfo Error
	{
		get
		{
			return this.error;
		}
	}

	public Int32 Percent
	{
		get
		{
			return this.percent;
		}
	}

	public Double Elapsed
	{
		get
		{
			return this.elapsed;
		}
	}

	public Double Remaining
	{
		get
		{
			return this.remaining;
		}
	}

	public Double Estimate
	{
		get
		{
			return this.estimate;
		}
	}

	/// <summary>
	/// Only requests cancellation; disposal happens in ReleaseResources.
	/// </summary>
	public void CloseWork()
	{
		if (this.work != null)
		{
			this.work.Cancel();
		}
	}

	/// <returns>Whether task should continue looping or exit.</returns>
	public Boolean Poll()
	{
		Boolean result = this.job.IsActive6;

		this.sync.Lock();

		try
		{
			// Once set, an error is kept, with the counter's error preferred over the job's. Any
			// error makes Poll return false without updating the numbers.
			if (this.error == null)
			{
				this.error = this.Counter.TakeError();
			}

			if (this.error == null)
			{
				this.error = this.job.Error;
			}

			if (this.error != null)
			{
				return false;
			}

			Pair<Int64, Int64> tuple = this.Counter.Counts;

			{ // Calculating progress.

				Int64 completeSize = tuple.First;
				Int64 totalSize = tuple.Second;

				// While the job is active, percent stays between its previous value and 99, so it
				// never goes back and shows 100 only after the job stops. For example, 50 of 200
				// gives 25, but a previous 30 is kept. With a zero total, nothing is updated,
				// including elapsed.
				if (totalSize > 0L)
				{
					// percent is current progress (before calculating new progress).
					this.percent = result == true ? MathUtil.Clamp((Int32)(completeSize * 100L / totalSize), this.percent, 99) : 100;

					Int32 now = PlatformInfo.ElapsedMilliseconds - this.startTime;

					this.elapsed = now / 1000d;

					if (this.percent == 100)
					{
						// All parts are completed.

						this.remaining = 0.0;
						this.estimate = this.elapsed;
					}
					else
					{
						// At least one part is still working.

						const Int32 threshold = 250;

						// A sample of time, done and total is added when there are fewer than two
						// samples or the last one is more than 250 ms old.
						if (this.samples.Length < 2 || now - this.samples.PeekLast().First > threshold)
						{
							this.samples.AddLast(BlockLoadJob<Int32, Int64, Int64>.Create(now, completeSize, totalSize));
						}

						while (this.samples.Length > 2 && now - this.samples.PeekFirst().First > 5000)
						{
							// Track progress data up to 5 seconds from the past.

							this.samples.RemoveFirst();
						}

						this.estimate = 0.0;
						this.remaining = 0.0;

						Int32 count = 0;

						for (Int32 k = 1; k < this.samples.Length; ++k)
						{
							BlockLoadJob<Int32, Int64, Int64> previous = this.samples.GetAt(k - 1);
							BlockLoadJob<Int32, Int64, Int64> current = this.samples.GetAt(k);

							Int64 size = (current.Second - previous.Second);

							if (size > 0L)
							{
								// Each pair of samples that shows progress gives a projected full
								// run time: seconds per byte times the total. For example, 500 ms
								// for 10 MB of a 100 MB job gives 0.5 / 10 MB * 100 MB = 5
								// seconds.
								this.estimate += (current.First - previous.First) / 1000d / size * current.Third;

								count++;
							}
						}

						// Projections are averaged, and remaining is that average minus elapsed,
						// never below 0. For example, a 5 s estimate after 3 s elapsed leaves 2 s.
						// If no pair showed progress, both values stay 0.
						if (count > 0)
						{
							this.estimate /= count;
							this.remaining = MathUtil.Max(0d, this.estimate - this.elapsed);
						}
					}
				}
			}
		}
		finally
		{
			this.sync.Unlock();
		}

		return result;
	}

	/// <summary>
	/// The job is disposed before the work and the counter that the job uses.
	/// </summary>
	protected override void ReleaseResources()
	{
		if (this.job != null)
		{
			this.job.Dispose();

			this.job = null;
		}

		if (this.work != null)
		{
			this.work.Dispose();

			this.work = null;
		}

		if (this.Counter != null)
		{
			this.Counter.Dispose();

			this.Counter = null;
		}

		if (this.sync != null)
		{
			this.sync.Dispose();

			this.sync = null;
		}

		this.error = null;
		this.samples = null;

		base.ReleaseResources();
	}
}

internal sealed class MonitorCallback : Callback
{
	public MonitorCallback() : base()
	{
	}

	public override void Execute(RunContext ears)
	{
		// Runs on the monitor's job, whose state is the OperationMonitor that created it. The work
		// reports into that monitor's Counter for Poll to read.
		OperationMonitor instance = (OperationMonitor)ears.State;

		instance.work.Execute(instance.Counter);
	}
}
