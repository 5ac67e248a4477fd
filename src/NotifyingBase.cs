using System;

/// <summary>An object that tells its listeners when it changed.</summary>
internal abstract class NotifyingBase
{
    /// <summary>Raised by <see cref="NotifyChanged"/>.</summary>
    public event Action<NotifyingBase> Changed;

    protected void NotifyChanged()
    {
        Changed?.Invoke(this);
    }
}
