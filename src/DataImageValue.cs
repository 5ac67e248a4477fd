/// <summary>An image read from data, <see cref="sourceData"/>.</summary>
internal abstract class DataImageValue : DescribedImageValue
{
    protected readonly IFlagged sourceData;

    protected DataImageValue(IFlagged source)
    {
        sourceData = source;
    }

    protected override bool IsSameImage(DescribedImageValue other) => base.IsSameImage(other) && EqualityHelper<IFlagged>.AreEqual(sourceData, ((DataImageValue)other).sourceData);

    public override int GetHashCode() => HashCodeCombiner.MixInt(sourceData == null ? 0 : sourceData.GetHashCode(), base.GetHashCode());
}
