internal partial interface IGridCell
{
    /// <summary>The resource acquired for binding, or null when it is gone.</summary>
    IGridCell AsBinding();

    /// <summary>Another hold on the resource (Acquire).</summary>
    IGridCell Clone() => ((IAcquirable<IGridCell>)this).Acquire();
}
