#region ResourceHolder
/// <summary>
/// Holds a worker and related references until disposed.
/// </summary>
internal sealed partial class ResourceHolder<T> : DisposableBase
    where T : class
{
    #region Methods
    #region Base overrides

    /// <summary>
    /// The worker is stopped before it is disposed, and all references are then cleared so the
    /// holder keeps nothing reachable.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (worker != null)
        {
            worker.Stop(true);
            worker.Dispose();
            worker = null;
        }

        owner = null;
        source = null;
        handler = null;
        callback = null;
        state = null;
        target = null;

        base.ReleaseResources();
    }
    #endregion // Base overrides
    #endregion // Methods
}
#endregion // ResourceHolder
