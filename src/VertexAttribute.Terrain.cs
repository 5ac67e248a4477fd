/// <summary>The per-vertex channels of terrain meshes.</summary>
internal sealed partial class VertexAttribute
{
    public static readonly VertexAttribute Normal = new VertexAttribute("Normal", 3, Format.Single, Direction2.Normal);
    public static readonly VertexAttribute Radius = new VertexAttribute("Radius", 1, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute Error = new VertexAttribute("Error", 1, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute Size = new VertexAttribute("Size", 1, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute Scale = new VertexAttribute("Scale", 1, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute Extent = new VertexAttribute("Extent", 1, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute EdgeRatio = new VertexAttribute("EdgeRatio", 1, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute Slope = new VertexAttribute("Slope", 1, Format.Single, Direction2.Custom);
    /// <summary>Minimum and maximum per vertex.</summary>
    public static readonly VertexAttribute SlopeRange = new VertexAttribute("SlopeRange", 2, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute HeightRange = new VertexAttribute("HeightRange", 2, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute BaseHeight = new VertexAttribute("BaseHeight", 1, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute Reflection = new VertexAttribute("Reflection", 1, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute Refraction = new VertexAttribute("Refraction", 1, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute Specular = new VertexAttribute("Specular", 1, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute Emissive = new VertexAttribute("Emissive", 1, Format.Single, Direction2.Custom);
    public static readonly VertexAttribute SamplePosition = new VertexAttribute("SamplePosition", 3, Format.Double, Direction2.Position);
    public static readonly VertexAttribute Corners = new VertexAttribute("Corners", 3, Format.Int32, Direction2.Custom);
    public static readonly VertexAttribute FaceCoord = new VertexAttribute("FaceCoord", 3, Format.Int32, Direction2.Custom);
    public static readonly VertexAttribute CellCoordinate = new VertexAttribute("CellCoordinate", 3, Format.Int32, Direction2.Custom);
    public static readonly VertexAttribute GridPosition = new VertexAttribute("GridPosition", 3, Format.Int32, Direction2.Custom);
    public static readonly VertexAttribute Version = new VertexAttribute("Version", 1, Format.Int32, Direction2.Custom);
    public static readonly VertexAttribute State = new VertexAttribute("State", 1, Format.Int32, Direction2.Custom);
    /// <summary>A packed low byte and spread of the material weights.</summary>
    public static readonly VertexAttribute MaterialRange = new VertexAttribute("MaterialRange", 1, Format.Int32, Direction2.Custom);
    public static readonly VertexAttribute Material = new VertexAttribute("Material", 1, Format.Int64, Direction2.Custom);
    public static readonly VertexAttribute MaterialMask = new VertexAttribute("MaterialMask", 1, Format.Int64, Direction2.Custom);
    public static readonly VertexAttribute Tag = new VertexAttribute("Tag", 1, Format.Int64, Direction2.Custom);

    public static VertexAttribute Positions => Position;

    public static VertexAttribute Radii => Radius;

    public static VertexAttribute Errors => Error;

    /// <summary>The screen-space error metric per vertex (Error).</summary>
    public static VertexAttribute ErrorMetric => Error;
}

internal sealed partial class VertexAttribute
{
    /// <summary>
    /// Drops the pooled float layers that per-vertex values (such as the three-component normals
    /// of a raster) are computed in; later rents allocate anew.
    /// </summary>
    public static void ClearCache() => BlockCompressedLayer.ClearPool();
}
