/// <summary>
/// A network address that can be connected to or listened on.
/// </summary>
internal interface IEndpoint
{
    string Host { get; }

    int Port { get; }

    IConnection Connect();

    IListener CreateListener();
}
