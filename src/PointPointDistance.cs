/// <summary>
/// The distance between a point of the first set and a point of the second, measured in the first set's space; the context maps the first
/// space into the second. Distances that are not below high give high.
/// </summary>
internal struct PointPointDistance : ITernaryMapper<Affine3d, double, int, int>
{
    private readonly Vector3[] first;
    private readonly Vector3[] second;

    public PointPointDistance(Vector3[] first, Vector3[] second)
    {
        this.first = first;
        this.second = second;
    }

    public double Map(int firstItem, int secondItem, Affine3d context, double low, double high)
    {
        Vector3 a = first[firstItem];
        Vector3 b = context.InverseTransformPoint(second[secondItem]);
        double distance = a.Subtract(b).Length;
        return distance < high ? distance : high;
    }
}
