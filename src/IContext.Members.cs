/// <summary>Running and dropping the queued work of a domain.</summary>
internal sealed partial class IContext
{
    /// <summary>Runs this domain's queued items on the calling thread.</summary>
    public void lde()
    {
        TryUnregister();
    }

    /// <summary>Drops this domain's pending items; with force, running ones too.</summary>
    public void Cancel(bool force)
    {
        Unregister(force);
    }
}
