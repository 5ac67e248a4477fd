/// <summary>An image made from another image, <see cref="sourceImage"/>.</summary>
internal abstract class FilteredImageValue : DescribedImageValue
{
    protected readonly IUnitValue sourceImage;

    protected FilteredImageValue(IUnitValue image)
    {
        sourceImage = image;
    }

    protected override bool IsSameImage(DescribedImageValue other) => base.IsSameImage(other) && EqualityHelper<IUnitValue>.AreEqual(sourceImage, ((FilteredImageValue)other).sourceImage);

    public override int GetHashCode() => HashCodeCombiner.MixInt(sourceImage == null ? 0 : sourceImage.GetHashCode(), base.GetHashCode());
}
