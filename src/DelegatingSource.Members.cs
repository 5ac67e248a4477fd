using System;

internal abstract partial class DelegatingSource<TTarget>
{
    /// <summary>Visits from the wrapped target arrive here and go on to Dispatch.</summary>
    public void NotifyTyped(TileVisit visit)
    {
        Dispatch(visit);
    }
}
