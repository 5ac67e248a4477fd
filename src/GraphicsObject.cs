using System.Threading;

/// <summary>
/// Base of the graphics driver objects (contexts and their state). Counts live instances and
/// lets a subclass report and run work that waits on the driver.
/// </summary>
internal abstract class GraphicsObject : DisposableBase
{
    /// <summary>The type descriptor that the resource package sets up at start.</summary>
    public static readonly ReadContext TypeInfo = new ReadContext();

    private static int instanceCount;

    /// <summary>Number of graphics objects created since the last reset.</summary>
    public static int InstanceCount
    {
        get { return instanceCount; }
        set { instanceCount = value; }
    }

    protected GraphicsObject()
    {
        Interlocked.Increment(ref instanceCount);
    }

    /// <summary>Tells whether <see cref="ProcessPending"/> has work to do.</summary>
    public virtual bool HasPendingWork => false;

    /// <summary>
    /// Runs the pending work; returns true when some remains afterwards. The base holds none.
    /// </summary>
    public virtual bool ProcessPending()
    {
        return HasPendingWork;
    }

    /// <summary>Tells whether the driver can create surfaces of the given format.</summary>
    protected abstract bool TryValidateFormat(SurfaceFlags format);
}
