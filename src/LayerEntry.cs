/// <summary>A named dataset of a terrain layer, as kept in its lookup by name.</summary>
internal sealed class LayerEntry
{
    public readonly string Name;

    public readonly FilePath Path;

    public LayerEntry(string name, FilePath path)
    {
        Name = name;
        Path = path;
    }
}
