using System;

/// <summary>An image made from another one, <see cref="source"/>, by one operation.</summary>
internal abstract class ImageValueDecorator : ImageValue
{
    protected readonly IUnitValue source;

    protected ImageValueDecorator(IUnitValue source)
    {
        this.source = source;
    }

    /// <summary>Same type over an equal source.</summary>
    protected override bool IsSameAs(ImageValue other) => base.IsSameAs(other) && EqualityHelper<IUnitValue>.AreEqual(source, ((ImageValueDecorator)other).source);

    public override int GetHashCode() => HashCodeCombiner.MixInt(source == null ? 0 : source.GetHashCode(), base.GetHashCode());
}
