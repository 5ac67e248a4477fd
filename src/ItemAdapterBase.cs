/*
 * Base for row sources: subclasses supply Count8 and ItemAt, and this class owns a change notifier
 * that publishes LayoutEntry records when NotifyChanged is called. By default a row has no child
 * source and cannot expand, so a flat list needs no overrides beyond the two abstract members.
 */
using System;

internal abstract class ItemAdapterBase<T0> : DisposableBase, IRowItemSource<T0>, IEnumerableSource, Disposable, IDisposableResource, IDisposable
{
    [Borrowed]
    private TypedChangeNotifier<LayoutEntry> changes;

    public abstract int Count8 { get; }

    public abstract T0 ItemAt(int index);

    public ITypedNotifier<LayoutEntry> Changes { get { return changes; } }

    int IEnumerableSource.Count { get { return Count8; } }

    ITypedNotifier<LayoutEntry> IEnumerableSource.Items { get { return Changes; } }

    [Hook]
    public virtual bool MoveNext(int index)
    {
        return false;
    }

    public virtual IEnumerableSource GetChildAt(int index)
    {
        return null;
    }

    /// <summary>
    /// Instantiate default values.
    /// </summary>
    protected ItemAdapterBase() : base(false)
    {
        changes = new TypedChangeNotifier<LayoutEntry>();
    }

    protected override void ReleaseResources()
    {
        if (changes != null)
        {
            changes.Dispose();
            changes = null;
        }

        base.ReleaseResources();
    }

    /// <summary>
    /// Single-row form: index 4 becomes the half-open range 4 to 5.
    /// </summary>
    protected internal void NotifyChanged(int kind, int index)
    {
        NotifyChanged(kind, index, index + 1);
    }

    protected internal void NotifyChanged(int kind, int start, int end)
    {
        // Only the sign of kind is passed on, so callers may pass a count delta. TreeItem passes 0
        // for an edited row.
        changes.NotifyTyped(new LayoutEntry(this, MathUtil.Sign(kind), Point.Create(start, end)));
    }
}
