using System;

internal sealed partial class ResourceHolder<T>
{
    /// <summary>The job that works on the held resource.</summary>
    private Job worker;

    private object owner;

    private T source;

    private Delegate handler;

    private Delegate callback;

    private object state;

    private T target;
}
