using System;

/// <summary>A background load of cache data that failed; the cache logs it and drops the item.</summary>
internal sealed class LoadException : Exception
{
    public LoadException(string message, Exception inner = null) : base(message, inner)
    {
    }
}
