internal sealed partial class VertexAttribute
{
    public static readonly VertexAttribute Color = new VertexAttribute("Color", 1, Format.Int64, Direction2.Color);
    public static readonly VertexAttribute TexCoord = new VertexAttribute("TexCoord", 2, Format.Single, Direction2.TexCoord);
    public static readonly VertexAttribute Tangent = new VertexAttribute("Tangent", 3, Format.Single, Direction2.Tangent);
    public static readonly VertexAttribute Bitangent = new VertexAttribute("Bitangent", 3, Format.Single, Direction2.Tangent);
    public static readonly VertexAttribute BlendIndices = new VertexAttribute("BlendIndices", 3, Format.Double, Direction2.Custom);
    public static readonly VertexAttribute TexCoord0 = new VertexAttribute("TexCoord0", 3, Format.Single, Direction2.TexCoord);
    public static readonly VertexAttribute TexCoord1 = new VertexAttribute("TexCoord1", 3, Format.Single, Direction2.TexCoord);
    public static readonly VertexAttribute Weights0 = new VertexAttribute("Weights0", 2, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute Weights1 = new VertexAttribute("Weights1", 2, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute TexCoords2 = new VertexAttribute("TexCoords2", 2, Format.Single, Direction2.TexCoord);

    public static VertexAttribute Normals => Normal;
    public static VertexAttribute Tangents => Tangent;
    public static VertexAttribute Bitangents => Bitangent;
    public static VertexAttribute Colors => Color;
    public static VertexAttribute TexCoords => TexCoord;

    /// <summary>The model attributes, in a new array on each call.</summary>
    public static VertexAttribute[] All
    {
        get
        {
            return new VertexAttribute[] { Position, Color, TexCoord, Tangent, Bitangent, BlendIndices, TexCoord0, TexCoord1, Weights0, Weights1, Normal, TexCoords2 };
        }
    }
}
