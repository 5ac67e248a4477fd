internal abstract partial class SingletonBase<T>
{
    /// <summary>The instance, created on first use (see <see cref="GetInstance"/>).</summary>
    public T Get()
    {
        return GetInstance();
    }

    /// <summary>Same as <see cref="GetInstance"/>.</summary>
    public T lms() => GetInstance();

    /// <summary>Same as <see cref="GetInstance"/>.</summary>
    public T Types() => GetInstance();
}
