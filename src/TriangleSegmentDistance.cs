/// <summary>
/// The distance between a triangle of the first set and a segment of the second, measured in the first set's space; the context maps the first
/// space into the second. Distances that are not below high give high.
/// </summary>
internal struct TriangleSegmentDistance : ITernaryMapper<Affine3d, double, Edge, Size2>
{
    private readonly Vector3[] first;
    private readonly Vector3[] second;

    public TriangleSegmentDistance(Vector3[] first, Vector3[] second)
    {
        this.first = first;
        this.second = second;
    }

    public double Map(Edge firstItem, Size2 secondItem, Affine3d context, double low, double high)
    {
        double distance = GeometryUtil.SegmentTriangleDistance(context.InverseTransformPoint(second[secondItem.Width]), context.InverseTransformPoint(second[secondItem.Height]),
            first[firstItem.V0], first[firstItem.V1], first[firstItem.V2]);
        return distance < high ? distance : high;
    }
}
