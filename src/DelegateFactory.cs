using System;

/// <summary>
/// Object factory that creates instances through a delegate.
/// </summary>
internal sealed class DelegateFactory<T> : ObjectFactory<T>
  where T : class
{
  private readonly ObjectFactoryDelegate<T> factory;

  public override T Create()
  {
    // The delegate is called with no null check; a null delegate throws here.
    return factory();
  }

  internal DelegateFactory(ObjectFactoryDelegate<T> factory)
  {
    this.factory = factory;
  }
}
