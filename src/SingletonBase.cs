[Singleton]
internal abstract partial class SingletonBase<T> : SingletonRegistry, IDirectoryProvider
  where T : class
{
  private bool isCreated;

  private T instance;

  protected abstract T CreateInstance();

  /// <summary>
  /// Returns the singleton, lazily initializing it if required.
  /// </summary>
  public T GetInstance()
  {
    // Lock-free fast path. A null instance always takes the lock, so a factory that returns null
    // is called again on each access after a reset.
    T result = instance;
    if (result != null)
    {
      return result;
    }

    ThreadLock.Enter();
    try
    {
      if (instance == null)
      {
        // Check for cyclic dependencies
        if (isCreated)
        {
          TinmanException.Report("Singleton.Get", "Singleton factories have cyclic dependencies!");
          return default;
        }

        // Create new instance
        isCreated = true;
        instance = CreateInstance();
      }

      return instance;
    }
    finally
    {
      ThreadLock.Exit();
    }
  }

  /// <summary>
  /// Force instantiation of the single instance.
  /// </summary>
  public void Preload()
  {
    GetInstance();
  }

  /// <summary>
  /// Release the singleton instance.
  /// </summary>
  protected sealed override void ResetInstance()
  {
    // Disposes and clears the instance, and clears isCreated so that the next GetInstance builds a
    // new one.
    ArrayUtil.DisposeObject(instance);
    instance = default;
    isCreated = false;
  }

  protected SingletonBase()
  {
  }
}

/// <summary>
/// Base class for Singletons.
/// Maintains a global list of singletons and provides a way of releasing them all.
/// </summary>
internal abstract class SingletonRegistry
{
  /// <summary>
  /// For chaining all instances.
  /// </summary>
  [Singleton]
  private static SingletonRegistry chainHead;

  private readonly SingletonRegistry chainNext;

  /// <summary>
  /// Releases resources used by the objects derived from this type.
  /// </summary>
  protected abstract void ResetInstance();

  /// <summary>
  /// Initializes this <see cref="SingletonRegistry" />.
  /// </summary>
  protected SingletonRegistry()
  {
    ThreadLock.Enter();
    try
    {
      // Pushes onto a global list; instances are never removed, so ResetAll also reaches every
      // registry ever constructed.
      chainNext = chainHead;
      chainHead = this;
    }
    finally
    {
      ThreadLock.Exit();
    }
  }

  /// <summary>
  /// Releases resources used by classes derived from <see cref="SingletonRegistry" />.
  /// </summary>
  internal static void ResetAll()
  {
    // Walks the list without the global lock, newest first.
    for (var looper = chainHead; looper != null; looper = looper.chainNext)
    {
      looper.ResetInstance();
    }
  }
}
