/// <summary>
/// Thread-safe collection of child objects of type <b>T</b>.
/// </summary>
/// <typeparam name="T">Child type.</typeparam>
internal abstract class Composite<T> : DisposableBase, ICountable2 where T : class, ICountable2
{
    [Borrowed] protected ArrayList<T> items;

    /// <summary>
    /// Copy of items that AcquireLock, ReleaseLock, ReadCount and subclasses read without the lock.
    /// It is rebuilt only inside ReadCount, so additions and removals reach those loops after the
    /// next ReadCount.
    /// </summary>
    protected T[] snapshot = new T[0];

    [Borrowed] protected ThreadLock syncLock;

    /// <summary>
    /// childAdded makes the next ReadCount return 0, and snapshotStale tells it to recopy items.
    /// </summary>
    private bool childAdded, snapshotStale;

    /// <summary>
    /// A child already present by reference is ignored, and OnChildAdded runs while syncLock is
    /// held.
    /// </summary>
    public void AddChild([Borrowed] T child)
    {
        syncLock.Enter();
        try
        {
            for (int index = 0; index < items.Count; ++index)
            {
                if (items.GetAt(index) == child)
                {
                    return;
                }
            }

            items.Add(child);
            snapshotStale = childAdded = true;
            this.OnChildAdded(child);
        }

        finally
        {
            syncLock.Exit();
        }
    }

    public void AcquireLock()
    {
        foreach (T view in snapshot)
        {
            if (StateExtensions.IsStarted(view))
            {
                view.AcquireLock();
            }
        }
    }

    public void ReleaseLock()
    {
        foreach (T view in snapshot)
        {
            if (StateExtensions.IsStarted(view))
            {
                view.ReleaseLock();
            }
        }
    }

    /// <summary>
    /// A matching child is taken out of items and disposed here, but snapshot can still list it
    /// until the next ReadCount.
    /// </summary>
    public void RemoveChild(T child)
    {
        syncLock.Enter();
        try
        {
            for (int index = 0; index < items.Count; ++index)
            {
                T view = items.GetAt(index);
                if (view == child)
                {
                    items.RemoveAt(index);
                    snapshotStale = true;
                    view.Dispose();
                }
            }
        }

        finally
        {
            syncLock.Exit();
        }
    }

    /// <summary>
    /// Returns 1 only when no child was added since the previous call and every started child
    /// returns a value with its low bit set. This follows because result starts at 0 or 1 and is
    /// ANDed with each child's value. Unstarted children are skipped, and children are queried
    /// outside the lock.
    /// </summary>
    public int ReadCount() {

        syncLock.Enter(); int result;

        try
        {
            if (snapshotStale) { snapshotStale = false; snapshot = items.ToArray(); }
            result = childAdded ? 0 : 1;
            childAdded = default;
        }

        finally { syncLock.Exit(); }

        foreach (T view in snapshot)
        {
            if (StateExtensions.IsStarted(view))
            {
                result &= view.ReadCount();
            }
        }

        return result;
    }

    /// <summary>
    /// Disposes the remaining children and the lock, then clears the references.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (items != null) { DisposableHelper<T>.DisposeList(items); items = null; }
        if (syncLock != null) { syncLock.Dispose(); syncLock = null; }
        snapshot = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// snapshotStale starts true so that the first ReadCount copies items.
    /// </summary>
    protected Composite()
      : base(false)
    {
        items = new ArrayList<T>(12);
        syncLock = new ThreadLock();
        snapshotStale = true;
    }



    /// <summary>
    /// Called after a child has been added.
    /// </summary>
    [Hook]
    protected virtual void OnChildAdded(T child) { }
}
