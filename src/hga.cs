using System;

/// <summary>
/// A driver (GL) context of the platform's window system. Driver calls need it current on the
/// calling thread.
/// </summary>
internal interface hga : IDisposable
{
    /// <summary>Makes the context current; false when it cannot be (the text names the caller for logs).</summary>
    bool __n61a23fd1089f683c00b6f4b9(string caller);

    /// <summary>Releases the context from the calling thread.</summary>
    void __n78b255132c3d0cd65db1d638();
}
