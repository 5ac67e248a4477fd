/// <summary>
/// An operation that can be written back as the config value it was built from.
/// </summary>
internal interface IOperationSource
{
    string Name { get; }
    ConfigValue ToConfig();
}
