/// <summary>
/// Holds a value and a flag that can be claimed once; after a reset the slot can be claimed again.
/// </summary>
/// <remarks>This structure is not thread safe.</remarks>
internal struct ResettableSlot<T0>
{
    private bool       mFirstSwitch;
    private T0 mValue;

    /// <summary>
    /// Reading this property claims the slot: the first read after construction or Reset returns
    /// true, and later reads return false until Reset.
    /// </summary>
    public bool CanClaim
    {
        get
        {
            if (!mFirstSwitch)
            {
                return mFirstSwitch = true;
            }

            return false;
        }
    }

    public T0 Value
    {
        [SecondMarkerAttribute2]
        get => this.mValue;
    }

    /// <summary>
    /// With a context, the reference from the context to the old value is removed first; the value
    /// is then cleared and the slot becomes claimable again.
    /// </summary>
    public void Reset(ContextBase context = null)
    {
        if (context != null)
        {
            ReferenceTracker.Instance.RemoveReference(context, (object)this.mValue as ContextBase);
        }

        mFirstSwitch = false;
        mValue = default(T0);
    }

    /// <summary>
    /// Marks the slot as claimed, so CanClaim stays false until Reset.
    /// </summary>
    public void Set(T0 value, ContextBase context = null)
    {
        mFirstSwitch = true;
        this.mValue = value;
        if (context != null)
        {
            ReferenceTracker.Instance.AddReference(context, (object)this.mValue as ContextBase);
        }
    }
}
