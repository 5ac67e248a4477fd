/// <summary>
/// The distance between a segment of the first set and a point of the second, measured in the first set's space; the context maps the first
/// space into the second. Distances that are not below high give high.
/// </summary>
internal struct SegmentPointDistance : ITernaryMapper<Affine3d, double, Size2, int>
{
    private readonly Vector3[] first;
    private readonly Vector3[] second;

    public SegmentPointDistance(Vector3[] first, Vector3[] second)
    {
        this.first = first;
        this.second = second;
    }

    public double Map(Size2 firstItem, int secondItem, Affine3d context, double low, double high)
    {
        Vector3 p = context.InverseTransformPoint(second[secondItem]);
        double distance = GeometryUtil.SegmentDistance(first[firstItem.Width].Subtract(p), first[firstItem.Height].Subtract(p));
        return distance < high ? distance : high;
    }
}
