/// <summary>
/// The geometry of a model: vertex data in a format, plus triangle or line indices. ComponentSize is
/// the number of vertices, ComponentCount the number of indices.
/// </summary>
internal interface ITypeRef : IComparableKey, System.IEquatable<IComparableKey>, IBufferView
{
    int ComponentCount { get; }

    int ComponentSize { get; }

    NameFlags VertexFormat { get; }

    /// <summary>The key of the shared vertex array, if any.</summary>
    IComparableKey Owner { get; }

    int[] GetIndices();

    Mesh GetVertexData();

    ITypeRef WithMaterial(IComparableKey material);

    ITypeRef Compact();

    ITypeRef WithInvertedNormals(bool invert);

    ITypeRef WithTransform(Matrix42 matrix);

    IMutableTypeRef ToBuffer();

    int IndexCount => ComponentCount;

    int VertexCount => ComponentSize;

    NameFlags Format => VertexFormat;
}
