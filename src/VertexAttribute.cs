/// <summary>A named per-vertex channel of a mesh: component count, storage format and semantic.</summary>
internal sealed partial class VertexAttribute
{
    public static readonly VertexAttribute Position = new VertexAttribute("Position", 3, Format.Double, Direction2.Position);

    public readonly string Name;
    public readonly int Components;
    public readonly Format Format;
    public readonly Direction2 Semantic;

    public VertexAttribute(string name, int components, Format format, Direction2 semantic)
    {
        Name = name;
        Components = components;
        Format = format;
        Semantic = semantic;
    }

    public override string ToString()
    {
        return Name;
    }
}
