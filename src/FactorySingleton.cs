using System;

/// <summary>
/// Singleton that creates its instance through a factory method.
/// </summary>
internal sealed class FactorySingleton<T> : SingletonBase<T>
  where T : class
{
  private readonly FactoryMethod<T> factory;

  public FactorySingleton(FactoryMethod<T> factory)
  {
    this.factory = factory;
  }

  protected override T CreateInstance()
  {
    try
    {
      return factory();
    }
    catch (Exception ex)
    {
      // Exceptions are reported instead of thrown; the singleton then yields null, and later calls
      // see a cyclic-dependency report.
      TinmanException.Report("SingletonFactory.Create", ex.Message);
      return default;
    }
  }
}
