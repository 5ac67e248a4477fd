/// <summary>
/// The distance between a triangle of the first set and a point of the second, measured in the first set's space; the context maps the first
/// space into the second. Distances that are not below high give high.
/// </summary>
internal struct TrianglePointDistance : ITernaryMapper<Affine3d, double, Edge, int>
{
    private readonly Vector3[] first;
    private readonly Vector3[] second;

    public TrianglePointDistance(Vector3[] first, Vector3[] second)
    {
        this.first = first;
        this.second = second;
    }

    public double Map(Edge firstItem, int secondItem, Affine3d context, double low, double high)
    {
        double distance = GeometryUtil.TriangleDistance(context.InverseTransformPoint(second[secondItem]), first[firstItem.V0], first[firstItem.V1], first[firstItem.V2]);
        return distance < high ? distance : high;
    }
}
