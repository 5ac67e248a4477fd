using System;

/// <summary>
/// Object pool with usage statistics and optional locking.
/// </summary>
internal class ObjectPool<T> : ObjectPoolBase where T : class
{
  private Handle<T> factory;

  private IDeque<T> items;

  /// <summary>
  /// Initializes this <see cref="ObjectPool{T}" />.
  /// </summary>
  public ObjectPool(string name, Handle<T> factory, int maximumCount = 0, int maximumBytes = 0, [Borrowed] ThreadLock threadLock = null)
    : base(name, maximumCount, maximumBytes, threadLock)
  {
    this.factory = factory;
    items = new Deque<T>(12);
  }

  /// <summary>
  /// Discards all pooled objects.
  /// </summary>
  public void ClearPool()
  {
    ReportStats();
    // Counted before popping; every pooled item is passed to the factory's Discard.
    DiscardCount += items.Length;

    while (items.Length > 0)
    {
      factory.Discard(items.Pop());
    }

    PooledBytes = 0;
  }

  /// <summary>
  /// Takes an object from the pool without locking.
  /// </summary>
  public T TakeUnlocked()
  {
    ReportStats();

    T result;
    bool reused;

    if (items.Length == 0)
    {
      AllocCount++;
      result = factory.Create();
      reused = false;
    }
    else
    {
      ReuseCount++;
      result = items.Pop();
      factory.OnTaken(result);
      reused = true;
    }

    InUseCount++;
    if (InUseCount > PeakCount)
    {
      PeakCount = InUseCount;
    }

    // The size is measured per object on each take and return, so an object that changes size in
    // between skews InUseBytes and PooledBytes.
    int size = (int)ArrayUtil.SizeOf(result);
    InUseBytes += size;
    if (InUseBytes > PeakBytes)
    {
      PeakBytes = InUseBytes;
    }

    if (reused)
    {
      PooledBytes -= size;
    }

    return result;
  }

  /// <summary>
  /// Takes an object from the pool while holding the lock.
  /// </summary>
  [Synchronized]
  public T TakeLocked()
  {
    Lock.Enter();
    try
    {
      return TakeUnlocked();
    }
    finally
    {
      Lock.Exit();
    }
  }

  /// <summary>
  /// Returns an object to the pool without locking.
  /// </summary>
  public void ReturnUnlocked(T value)
  {
    ReportStats();
    // Returning an object that was never taken drives InUseCount and InUseBytes below their real
    // values.
    InUseCount--;

    int size = (int)ArrayUtil.SizeOf(value);
    InUseBytes -= size;

    // A limit of zero or less means unlimited. Objects over either limit are discarded instead of
    // pooled.
    if ((MaxItems > 0 && items.Length >= MaxItems) || (MaxBytes > 0 && PooledBytes + size > MaxBytes))
    {
      DiscardCount++;
      factory.Discard(value);
      return;
    }

    ReturnCount++;
    items.Push(value);
    factory.OnReturned(value);
    PooledBytes += size;
  }

  /// <summary>
  /// Returns an object to the pool while holding the lock.
  /// </summary>
  [Synchronized]
  public void ReturnLocked(T value)
  {
    Lock.Enter();
    try
    {
      ReturnUnlocked(value);
    }
    finally
    {
      Lock.Exit();
    }
  }

  /// <summary>
  /// End the lifetime of the instance.
  /// Release all held resources.
  /// </summary>
  protected override void ReleaseResources()
  {
    ClearPool();
    factory = null;
    items = null;
    base.ReleaseResources();
  }
}
