internal abstract partial class SingletonBase<T>
{
    /// <summary>The instance, created on first use (see <see cref="GetInstance"/>).</summary>
    public T Get()
    {
        return GetInstance();
    }

    /// <summary>Same as <see cref="GetInstance"/>.</summary>
    public T GetShared() => GetInstance();

    /// <summary>Same as <see cref="GetInstance"/>.</summary>
    public T Types() => GetInstance();

    /// <summary>Disposes the instance, if one was made; the next use makes a new one.</summary>
    public void Reset()
    {
        ThreadLock.Enter();
        try
        {
            ResetInstance();
        }
        finally
        {
            ThreadLock.Exit();
        }
    }
}
