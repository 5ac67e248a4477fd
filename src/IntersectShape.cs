using System;

/// <summary>
/// The smaller of two signed distances at every point. Detailed hits from the second shape have
/// their vertex indices shifted past the first shape's vertices, as VertexAt numbers them.
/// </summary>
sealed class IntersectShape : HeightmapCombiner
{
    public override ConfigValue ToConfig()
    {
        return ShapeCodec.Holder.Get().MinimumShape.Create().NewInstance().SetConfigured("first", left).SetConfigured("second", right).Resolve(this);
    }

    public override Rect2d Bounds
    {
        get
        {
            return left.Origin.Union(right.Origin);
        }
    }

    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        return Math.Min(left.Offset(x, y, maxDistance), right.Offset(x, y, maxDistance));
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        double first = left.OffsetDetailed(x, y, out edge, out weights, maxDistance);
        Edge secondEdge;
        Vector3 secondWeights;
        double second = right.OffsetDetailed(x, y, out secondEdge, out secondWeights, maxDistance);
        if (first <= second)
            return first;
        int count = left.Rank;
        edge = new Edge(secondEdge.X < 0 ? secondEdge.X : secondEdge.X + count, secondEdge.Y < 0 ? secondEdge.Y : secondEdge.Y + count, secondEdge.Z);
        weights = secondWeights;
        return second;
    }

    protected override IVectorShape Combine(IVectorShape first, IVectorShape second)
    {
        return new IntersectShape(first, second);
    }

    [Constructor]
    public IntersectShape()
        : base(Descriptor, null, null)
    {
    }

    internal IntersectShape(IVectorShape first, IVectorShape second)
        : base(Descriptor, first, second)
    {
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<IntersectShape>("Shape_Minimum", 116);
}
