/// <summary>How a draw call is shown: faces, transparency, lighting and shadows.</summary>
[System.Flags]
internal enum ViewFlags
{
    None = 0,
    FrontFaces = 1,
    BackFaces = 2,
    FlipWinding = CastShadows,
    Visible = 8,
    Opaque = 16,
    Transparent = 32,
    CastShadows = 64,
    NoLighting = 128,
    VertexColorIsAlbedo = 256,
    VertexAlphaIsOcclusion = 512,
}
