/// <summary>
/// Describes a serializable type: its name, the id or version it is stored under, and how to
/// create an empty instance to decode into.
/// </summary>
internal abstract class ComponentBase2 : ReadContext
{
    public readonly string Name;
    public readonly string Id;
    public readonly int Version;

    protected ComponentBase2(string name, string id)
    {
        Name = name;
        Id = id;
    }

    protected ComponentBase2(string name, int version)
    {
        Name = name;
        Version = version;
    }

    public abstract ISerializable CreateInstance();
}
