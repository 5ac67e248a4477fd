/// <summary>An open model reader; Acquire hands out one more reference to the same session.</summary>
internal interface IDisposableSession : Disposable, IFactory
{
    new IDisposableSession Acquire();

    IModelNode GetRoot();

    /// <summary>The model's root node (GetRoot).</summary>
    IModelNode GetValue() => GetRoot();
}
