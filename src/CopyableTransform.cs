/// <summary>
/// Base of the datum transforms: a transform merges with another into a compound one, and none of
/// them mirrors space.
/// </summary>
internal abstract class CopyableTransform : SerializableBase, ICopyable
{
    public virtual bool IsOpen => false;

    public abstract Vector3 Transform(double x, double y, double z);

    public abstract ICopyable Inverse();

    public abstract ConfigValue ToConfig();

    public abstract bool Equals(ICopyable other);

    public sealed override bool Equals(object obj) => Equals(obj as ICopyable);

    public override int GetHashCode() => GetType().GetHashCode();

    /// <summary>
    /// This transform followed by <paramref name="other"/>; an identity adds nothing, and an equal
    /// transform (FindTransform meets one operation as both its horizontal and vertical part) is merged once.
    /// </summary>
    public virtual ICopyable Merge(ICopyable other)
    {
        if (other == null || other is IdentityTransform || Equals(other))
        {
            return this;
        }
        return new CompoundTransform(this, other);
    }

    protected CopyableTransform(ReadContext schema) : base(schema)
    {
    }
}
