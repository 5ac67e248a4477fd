using System;

/// <summary>
/// Simple, thread-unsafe but inexpensive pool.
/// </summary>
internal sealed class SimplePool<T> where T : class
{
  /// <summary>
  /// Also the initial capacity of the deque. Zero or less means every return is discarded.
  /// </summary>
  private readonly int maximumCount;

  private readonly Handle<T> factory;

  /// <summary>
  /// The pool.
  /// </summary>
  private readonly Deque<T> deque;

  public SimplePool(Handle<T> factory, int maximumCount)
  {
    this.factory = factory;
    this.maximumCount = maximumCount;
    this.deque = new Deque<T>(maximumCount);
  }

  /// <summary>
  /// Takes an object from the pool or creates a new one.
  /// </summary>
  public T Take()
  {
    T result;

    if (0 == deque.Count)
    {
      result = factory.Create();
    }
    else
    {
      factory.OnTaken(result = deque.Pop());
    }

    return result;
  }

  /// <summary>
  /// Returns an object to the pool or discards it when the pool is full.
  /// </summary>
  public void Return(T value)
  {
    if (deque.Count >= maximumCount)
    {
      factory.Discard(value);
      return;
    }

    deque.Push(value);
    factory.OnReturned(value);
  }
}
