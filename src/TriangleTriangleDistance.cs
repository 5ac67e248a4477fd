/// <summary>
/// The distance between a triangle of the first set and a triangle of the second, measured in the first set's space; the context maps the first
/// space into the second. Distances that are not below high give high.
/// </summary>
internal struct TriangleTriangleDistance : ITernaryMapper<Affine3d, double, Edge, Edge>
{
    private readonly Vector3[] first;
    private readonly Vector3[] second;

    public TriangleTriangleDistance(Vector3[] first, Vector3[] second)
    {
        this.first = first;
        this.second = second;
    }

    public double Map(Edge firstItem, Edge secondItem, Affine3d context, double low, double high)
    {
        double distance = GeometryUtil.TriangleTriangleDistance(first[firstItem.V0], first[firstItem.V1], first[firstItem.V2],
            context.InverseTransformPoint(second[secondItem.V0]), context.InverseTransformPoint(second[secondItem.V1]), context.InverseTransformPoint(second[secondItem.V2]));
        return distance < high ? distance : high;
    }
}
