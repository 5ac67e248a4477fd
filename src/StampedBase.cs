internal partial class StampedBase : NotifyingBase
{
    public long Stamp
    {
        get
        {
            return this.stamp;
        }
    }

    protected StampedBase()
    {
        // Every instance starts with the same stamp value, and Stamp only reads it.
        this.stamp = 5570389789103882239L;
    }

    private long stamp;
}
