/// <summary>A point where a query ray meets a surface: its position, normal and distance along the ray.</summary>
internal sealed class SurfaceSample : INamedValue
{
    private readonly ValueFlags flags;

    public readonly Vector3 Position;

    public readonly Vector3 Normal;

    /// <summary>The distance along the ray, as a single-point range.</summary>
    public readonly double Distance;

    public SurfaceSample(Vector3 position, Vector3 normal, double distance, ValueFlags flags = ValueFlags.Surface)
    {
        Position = position;
        Normal = normal;
        Distance = distance;
        this.flags = flags;
    }

    public Interval Range => Interval.Point(Distance);

    public ValueFlags Flags => flags;

    public void Accept(INodeVisitor visitor, object context = null)
    {
        visitor.Visit(this, context);
    }

    public INamedValue WithFlags(ValueFlags flags)
    {
        return new SurfaceSample(Position, Normal, Distance, flags);
    }

    public bool Matches(INamedValue other)
    {
        return other is SurfaceSample sample && sample.Position.Equals(Position) && sample.Normal.Equals(Normal);
    }
}
