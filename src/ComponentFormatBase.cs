/// <summary>
/// Describes a serializable type: its name, the id or version it is stored under, and how to
/// create an empty instance to decode into.
/// </summary>
internal abstract class ComponentFormatBase : ReadContext
{
    public readonly string Name;
    public readonly string Id;
    public readonly int Version;

    protected ComponentFormatBase(string name, string id)
    {
        Name = name;
        Id = id;
    }

    protected ComponentFormatBase(string name, int version)
    {
        Name = name;
        Version = version;
    }

    public abstract ISerializable CreateInstance();
}
