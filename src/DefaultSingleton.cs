/// <summary>
/// Singleton that creates its instance with the default constructor.
/// </summary>
internal sealed class DefaultSingleton<T> : SingletonBase<T>
  where T : class, new()
{
  protected override T CreateInstance()
  {
    // Requires a public parameterless constructor, as enforced by the new() constraint.
    return DefaultConstructorInvoker<T>.CreateDefault();
  }

  public DefaultSingleton()
  {
  }
}
