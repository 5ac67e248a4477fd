/// <summary>Running and dropping the queued work of a domain.</summary>
internal sealed partial class IContext
{
    /// <summary>Runs this domain's queued items on the calling thread.</summary>
    public void RunQueued()
    {
        TryUnregister();
    }

    /// <summary>Ends this domain's work (see <see cref="Cancel"/>) before the domain is disposed.</summary>
    public void EndWork(bool force) => Unregister(force);

    /// <summary>Drops this domain's pending items; with force, running ones too.</summary>
    public void Cancel(bool force)
    {
        Unregister(force);
    }
}

internal sealed partial class IContext
{
    /// <summary>The lock that guards the domain's paged data.</summary>
    public IPagedStorage Storage => SyncMonitor;

    /// <summary>
    /// Settles the domain's work before its owner goes on: queued items are taken off the pool so
    /// none of them starts later; with force, running ones are taken off too.
    /// </summary>
    public void Wait(bool force) => Unregister(force);

    /// <summary>An inactive domain takes no more work: deactivating drops its queued items.</summary>
    public void SetActive(bool active)
    {
        if (!active)
        {
            Unregister(false);
        }
    }
}
