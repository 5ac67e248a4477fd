/// <summary>Running and dropping the queued work of a domain.</summary>
internal sealed partial class IContext
{
    /// <summary>Runs this domain's queued items on the calling thread.</summary>
    public void lde()
    {
        TryUnregister();
    }

    /// <summary>Ends this domain's work (see <see cref="Cancel"/>) before the domain is disposed.</summary>
    public void lde(bool force) => Unregister(force);

    /// <summary>Drops this domain's pending items; with force, running ones too.</summary>
    public void Cancel(bool force)
    {
        Unregister(force);
    }
}
