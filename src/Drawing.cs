using System;

/// <summary>An operation: a piece of work that runs with progress reporting (see Operation).</summary>
internal interface Drawing : Disposable, IDisposableResource, IDisposable, IFactory
{
    void Execute(IProgress progress);
}
