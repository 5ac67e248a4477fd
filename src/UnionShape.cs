using System;

/// <summary>
/// The larger of two signed distances at every point. Detailed hits from the second shape have
/// their vertex indices shifted past the first shape's vertices, as VertexAt numbers them.
/// </summary>
sealed class UnionShape : HeightmapCombiner
{
    public override ConfigValue ToConfig()
    {
        return ShapeCodec.Holder.Get().MaximumShape.Create().NewInstance().SetConfigured("first", left).SetConfigured("second", right).Resolve(this);
    }

    public override Rect2d Bounds
    {
        get
        {
            return left.Origin.Intersect(right.Origin);
        }
    }

    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        return Math.Max(left.Offset(x, y, maxDistance), right.Offset(x, y, maxDistance));
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        double first = left.OffsetDetailed(x, y, out edge, out weights, maxDistance);
        Edge secondEdge;
        Vector3 secondWeights;
        double second = right.OffsetDetailed(x, y, out secondEdge, out secondWeights, maxDistance);
        if (first >= second)
            return first;
        int count = left.Rank;
        edge = new Edge(secondEdge.X < 0 ? secondEdge.X : secondEdge.X + count, secondEdge.Y < 0 ? secondEdge.Y : secondEdge.Y + count, secondEdge.Z);
        weights = secondWeights;
        return second;
    }

    protected override IVectorShape Combine(IVectorShape first, IVectorShape second)
    {
        return new UnionShape(first, second);
    }

    [Constructor]
    public UnionShape()
        : base(Descriptor, null, null)
    {
    }

    internal UnionShape(IVectorShape first, IVectorShape second)
        : base(Descriptor, first, second)
    {
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<UnionShape>("Shape_Maximum", 114);
}
