internal abstract partial class JobFactory<T> : NamedSubject, JobQueue<T>, ILinkable
{
    /// <summary>
    /// Builds an ActionOperation from the start handler, name and priority, and returns it as a
    /// JobQueue&lt;T&gt;. A null domain leaves the operation's Domain untouched, while a null
    /// continuation or fault is stored as is.
    /// </summary>
    [Factory]
    public static JobQueue<T> Create(
        JobStartHandler<T> start,
        string name = "unnamed-task",
        JobPriority priority = default(JobPriority),
        IContext domain = null,
        JobCompleteHandler<T> continuation = null,
        JobFailHandler<T> fault = null)
    {
        var operation = new ActionOperation<T>(name, start, priority);
        if (domain != null)
            operation.Domain = domain;
        operation.Continuation = continuation;
        operation.Fault = fault;
        return operation;
    }

    public TaskItemVoid Schedule(
        T input,
        IContext context = null,
        JobCompleteHandler<T> onComplete = null,
        JobFailHandler<T> onFail = null)
    {
        // Public scheduling is the non-persistent path; Start reaches the same private overload
        // with persistent set to true.
        return Schedule(input, context, onComplete, onFail, false);
    }

    private TaskItemVoid Schedule(
        T input,
        IContext context,
        JobCompleteHandler<T> onComplete,
        JobFailHandler<T> onFail,
        bool persistent)
    {
        // The task pool's lock covers both taking an item from the shared item pool and enqueueing
        // it. The same lock is stored on the item and taken again in Release.
        var pool = TaskPool.GetInstance();
        var syncLock = pool.SyncLock;
        syncLock.Enter();

        VoidTask<T> item;
        try
        {
            item = Pool.GetInstance().Take();
            item.Definition = this;
            item.Input = input;
            // The per-call context wins over the factory's Domain; if both are null, item.group is
            // not assigned here.
            if (context != null)
                item.group = context;
            else if (Domain != null)
                item.group = Domain;
            // The per-call handler takes precedence over the factory default, and the same rule
            // holds for onFail and Fault below.
            if (onComplete != null)
                item.Completed = onComplete;
            else if (Continuation != null)
                item.Completed = continuation;
            if (onFail != null)
                item.OnFailed = onFail;
            else if (Fault != null)
                item.OnFailed = fault;
            item.lockObj = syncLock;
            if (persistent)
                item.isPersistent = true;
            pool.Enqueue(item);
        }
        finally
        {
            syncLock.Exit();
        }

        // By this point the lock is released and the item has already been enqueued.
        return item;
    }

    /// <summary>
    /// Start runs the same path as Schedule, but it discards the returned item.
    /// </summary>
    public void Start(
        T input,
        IContext context = null,
        JobCompleteHandler<T> onComplete = null,
        JobFailHandler<T> onFail = null)
    {
        // The persistent flag is set under the lock, before the item is enqueued.
        Schedule(input, context, onComplete, onFail, true);
    }

    protected JobFactory(string name, JobPriority priority)
        : base(name, priority)
    {
    }

    public abstract void Evaluate(
        T input);
    internal static void Release(
        VoidTask<T> item)
    {
        // The item is reset before the pool check. If no task pool or lock exists, the reset item
        // is not returned to the item pool.
        item.Reset();
        var pool = TaskPool.TryGetInstance();
        if (pool == null || pool.SyncLock == null)
            return;
        var syncLock = pool.SyncLock;
        syncLock.Enter();
        try
        {
            Pool.GetInstance().Return(item);
        }
        finally
        {
            syncLock.Exit();
        }
    }

    private static SimplePool<VoidTask<T>> CreatePool()
    {
        // Each closed type JobFactory<T> has its own static Pool, so items are shared only among
        // factories with the same T.
        return new SimplePool<VoidTask<T>>(DefaultPoolPolicy<VoidTask<T>>.Instance, 256);
    }
    public JobCompleteHandler<T> Continuation
    {
        get
        {
            return continuation;
        }
        set
        {
            continuation = value;
        }
    }

    public JobFailHandler<T> Fault
    {
        get
        {
            return fault;
        }
        set
        {
            fault = value;
        }
    }

    /// <summary>
    /// Schedule checks the properties but then assigns these fields directly.
    /// </summary>
    private JobCompleteHandler<T> continuation;
    private JobFailHandler<T> fault;
    internal static readonly SingletonBase<SimplePool<VoidTask<T>>> Pool = new FactorySingleton<SimplePool<VoidTask<T>>>(new
        FactoryMethod<SimplePool<VoidTask<T>>>(
            CreatePool));
}
