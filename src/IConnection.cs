using System;

/// <summary>
/// An open connection that sends and receives bytes; Send and Receive give false once the peer
/// has closed it.
/// </summary>
internal interface IConnection : IDisposable
{
    IEndpoint Endpoint { get; }

    bool Send(ByteBuffer bytes);

    bool Receive(ByteBuffer bytes);
}
