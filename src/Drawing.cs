using System;

/// <summary>An operation: a piece of work that runs with progress reporting (see Operation).</summary>
internal interface Drawing : Disposable, IDisposableResource, IDisposable, IFactory
{
    void Execute(IProgress progress);

    string Name { get; }

    /// <summary>Operations of higher priority run first.</summary>
    int Priority { get; }

    bool IsCancelled { get; }

    void Cancel();
}
