internal abstract class ObjectFactory<T> : Handle<T>
  where T : class
{
  public abstract T Create();

  /// <summary>
  /// Creates a factory that uses the given delegate.
  /// </summary>
  [Factory]
  [HotPath]
  public static Handle<T> CreateFromDelegate(ObjectFactoryDelegate<T> factory)
  {
    return new DelegateFactory<T>(factory);
  }

  /// <summary>
  /// Called when an instance is destroyed because the pool was over capacity.
  /// </summary>
  /// <param name="value">The object instance to release.</param>
  public virtual void Discard(T value)
  {
    // Default discard disposes only objects that implement Disposable; anything else is just
    // dropped.
    if (value is Disposable disposable)
    {
      disposable.Dispose();
    }
  }

  /// <summary>
  /// Called when an instance has been inserted in the pool.
  /// </summary>
  /// <param name="value">The object instance being released.</param>
  [Hook]
  public virtual void OnReturned(T value)
  {
  }

  /// <summary>
  /// Called when an instance has been removed from the pool.
  /// </summary>
  /// <param name="value">The object instance being reused.</param>
  [Hook]
  public virtual void OnTaken(T value)
  {
  }

  protected ObjectFactory()
  {
  }
}
