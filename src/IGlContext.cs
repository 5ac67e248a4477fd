using System;

/// <summary>
/// A driver (GL) context of the platform's window system. Driver calls need it current on the
/// calling thread.
/// </summary>
internal interface IGlContext : IDisposable
{
    /// <summary>Makes the context current; false when it cannot be (the text names the caller for logs).</summary>
    bool MakeCurrent(string caller);

    /// <summary>Releases the context from the calling thread.</summary>
    void ReleaseCurrent();
}
