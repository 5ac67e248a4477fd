/// <summary>An image source made from another image, <see cref="Source"/>.</summary>
internal abstract class DerivedImage : ImageSource
{
    protected readonly IUnitValue Source;

    protected DerivedImage(IUnitValue source)
    {
        Source = source;
    }

    protected override bool IsEqualTo(ImageSource other) => base.IsEqualTo(other) && EqualityHelper<IUnitValue>.AreEqual(Source, ((DerivedImage)other).Source);

    public override int GetHashCode() => HashCodeCombiner.MixInt(Source == null ? 0 : Source.GetHashCode(), base.GetHashCode());
}
