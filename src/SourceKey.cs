/// <summary>A key of an image made from another image, <see cref="Source"/>.</summary>
internal abstract class SourceKey : ResourceKey
{
    protected readonly IUnitValue Source;

    protected SourceKey(IUnitValue source)
    {
        Source = source;
    }

    protected override bool EqualsCore(ResourceKey other) => base.EqualsCore(other) && EqualityHelper<IUnitValue>.AreEqual(Source, ((SourceKey)other).Source);

    public override int GetHashCode() => HashCodeCombiner.MixInt(Source == null ? 0 : Source.GetHashCode(), base.GetHashCode());
}
