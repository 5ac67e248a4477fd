/// <summary>
///   Base class of filters that accept or reject values.
/// </summary>
/// <typeparam name="T">The type of the filtered values.</typeparam>
internal abstract class ValueFilter<T> : ContextHolder
{
  /// <summary>
  ///   Initializes a new instance of the <see cref="ValueFilter{T}"/> class.
  /// </summary>
  protected ValueFilter()
  {
    // The counter is created with this filter as its owner and is set to 0 before any subclass
    // constructor body runs, so it never reads unset.
    Counter = new ReferenceNode.EquatableValueReference<int>(this);
    (Counter).StoredValue = 0;
  }

  /// <summary>
  ///   Checks whether the given value is accepted.
  /// </summary>
  /// <param name="value">The value to check.</param>
  public abstract bool Accepts(T value);

  /// <summary>
  ///   Checks whether the given value is rejected.
  /// </summary>
  /// <param name="value">The value to check.</param>
  public abstract bool Rejects(T value);

  /// <summary>
  ///   The counter of this filter, initially <c>0</c>.
  /// </summary>
  /// <value>[not-null] The counter reference.</value>
  public readonly ReferenceNode.EquatableValueReference<int> Counter;
}
