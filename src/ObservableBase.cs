/// <summary>An object whose version moves with every change of its own or of what it depends on.</summary>
internal abstract class ObservableBase
{
    private int changes;

    /// <summary>The own change count plus <see cref="Depth"/>.</summary>
    public int Version => changes + Depth;

    /// <summary>The version of what this object depends on; 0 for none.</summary>
    protected virtual int Depth => 0;

    protected void NotifyChanged()
    {
        changes++;
    }
}
