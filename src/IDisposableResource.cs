using System;

/// <summary>A resource whose lifetime state can be queried.</summary>
internal interface IDisposableResource : IDisposable
{
    DisposeState State { get; }

    bool IsActive { get; }
}

/// <summary>A reference-counted resource: each successful acquire is paired with one Dispose.</summary>
internal interface Disposable : IDisposableResource
{
    Disposable TryAcquire();

    Disposable Acquire();

    /// <summary>The shared object behind this reference, acquired for the caller; null once disposed.</summary>
    object Unwrap() => TryAcquire();
}
