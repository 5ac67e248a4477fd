/// <summary>A geometry whose vertices and indices are changed in place; listeners hear of the changed ranges.</summary>
internal interface IMutableTypeRef : ITypeRef
{
    int[] GetIndexData();

    void AddListener(IRangeSink listener);

    void RemoveListener(IRangeSink listener);

    void ApplyDirtyRanges(Point vertexRange, Point indexRange);
}
