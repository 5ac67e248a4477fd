internal interface IAcquirable<T> : Disposable
{
    /// <summary>Another hold on this object, typed as T.</summary>
    new T Acquire() => (T)((Disposable)this).Acquire();
}
