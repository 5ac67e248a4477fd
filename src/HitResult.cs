/// <summary>
/// What a pick found: the distance along the pick ray, the kind of thing hit (its flags) and the hit
/// of the enclosing item, if any.
/// </summary>
internal abstract class HitResult : INamedValue
{
    private readonly double distance;
    private readonly HitResult parent;
    private ValueFlags flags;

    protected HitResult(double distance, ValueFlags flags, HitResult parent)
    {
        this.distance = distance;
        this.flags = flags;
        this.parent = parent;
    }

    public double Distance => distance;

    public HitResult Parent => parent;

    public Interval Range => Interval.Point(distance);

    public ValueFlags Flags => flags;

    public void Accept(INodeVisitor visitor, object context = null)
    {
        visitor.Visit(this, context);
    }

    /// <summary>A copy of the hit with other flags.</summary>
    public INamedValue WithFlags(ValueFlags flags)
    {
        HitResult copy = (HitResult)MemberwiseClone();
        copy.flags = flags;
        return copy;
    }

    /// <summary>Hits match when they share a kind and lie at the same distance.</summary>
    public bool Matches(INamedValue other)
    {
        return other != null && (other.Flags & flags) != 0 && other.Range.Equals(Range);
    }
}
