using System;

/// <summary>
/// The vertex format of a model geometry: which attributes it holds besides the positions, and
/// whether its triangles wind the other way. Several names stand for one attribute.
/// </summary>
[Flags]
internal enum NameFlags : int
{
    None = 0,
    /// <summary>The triangles wind clockwise.</summary>
    Inverted = 1,
    /// <summary>Positions carry a second float each holding the rest of the double value.</summary>
    DoublePrecision = 2,
    PositionExtra = DoublePrecision,
    BitangentB = DoublePrecision,
    Normal = 4,
    Normals = Normal,
    Tangent = 8,
    Tangents = Tangent,
    TangentX = Tangent,
    Bitangents = 16,
    Binormal = Bitangents,
    TangentY = Bitangents,
    BitangentA = Bitangents,
    Color = 32,
    Colors = Color,
    /// <summary>The CMH reader's names for the last three vertex blocks, in file order: colours, then the two texture coordinate sets.</summary>
    TexCoord0 = Color,
    TexCoords = 64,
    TextureCoords = TexCoords,
    TextureMap = TexCoords,
    TexCoord1 = TexCoords,
    TexCoords2 = 128,
    TextureCoordsExtra = TexCoords2,
    BonePartition = TexCoords2,
    TexCoord2 = TexCoords2,
}
