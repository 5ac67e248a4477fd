/// <summary>
/// A collision shape of a model: its box, centre and sphere, triangles, segments, points, and range
/// queries. Primary, Secondary, Bounds, Entries, Items and GetPositions are the names some callers
/// use for Transform, Center, Extent, Triangles, Segments and GetPoints.
/// </summary>
internal interface ICollisionShape : IMeasureCalculator, IMeasureSource
{
    Bounds32 Transform { get; }

    bool IsTransformed { get; }

    Vector3 Center { get; }

    Bounds3 Extent { get; }

    IReadOnlyArray<Edge> Triangles { get; }

    IReadOnlyArray<Size2> Segments { get; }

    IReadOnlyArray<int> Indices { get; }

    ISerializable Source();

    IReadOnlyArray<Vector3> GetPoints(int kind = 0);

    Boundaries<Bounds32> GetTransforms(int kind = 0);

    Bounds32 Primary => Transform;

    Vector3 Secondary => Center;

    Bounds3 Bounds => Extent;

    IReadOnlyArray<Edge> Entries => Triangles;

    IReadOnlyArray<Size2> Items => Segments;

    IReadOnlyArray<Vector3> GetPositions(int kind) => GetPoints(kind);

    ISerializable GetData() => Source();
}
