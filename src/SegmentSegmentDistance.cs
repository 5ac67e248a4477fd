/// <summary>
/// The distance between a segment of the first set and a segment of the second, measured in the first set's space; the context maps the first
/// space into the second. Distances that are not below high give high.
/// </summary>
internal struct SegmentSegmentDistance : ITernaryMapper<Affine3d, double, Size2, Size2>
{
    private readonly Vector3[] first;
    private readonly Vector3[] second;

    public SegmentSegmentDistance(Vector3[] first, Vector3[] second)
    {
        this.first = first;
        this.second = second;
    }

    public double Map(Size2 firstItem, Size2 secondItem, Affine3d context, double low, double high)
    {
        double distance = GeometryUtil.SegmentSegmentDistance(first[firstItem.Width], first[firstItem.Height],
            context.InverseTransformPoint(second[secondItem.Width]), context.InverseTransformPoint(second[secondItem.Height]));
        return distance < high ? distance : high;
    }
}
