/// <summary>A geometry whose vertices and indices are changed in place; listeners hear of the changed ranges.</summary>
internal interface IMutableTypeRef : ITypeRef
{
    int[] GetIndexData();

    void AddListener(IRangeSink listener);

    void RemoveListener(IRangeSink listener);

    void ApplyDirtyRanges(Point vertexRange, Point indexRange);

    /// <summary>The vertex positions, changed in place.</summary>
    DoubleVec3 GetVertices() => (DoubleVec3)GetVertexData().GetAttribute(VertexAttribute.Position);
}
