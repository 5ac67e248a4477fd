using System;

/// <summary>
/// Accepts incoming connections on an endpoint; Accept gives null once the listener is closed.
/// </summary>
internal interface IListener : IDisposable
{
    IEndpoint Endpoint { get; }

    IConnection Accept();
}
