/// <summary>An image made from another image, <see cref="tvy"/>.</summary>
internal abstract class cdv : ced
{
    protected readonly IUnitValue tvy;

    protected cdv(IUnitValue image)
    {
        tvy = image;
    }

    protected override bool __n83fea13a858bd74a10e8e737(ced other) => base.__n83fea13a858bd74a10e8e737(other) && EqualityHelper<IUnitValue>.AreEqual(tvy, ((cdv)other).tvy);

    public override int GetHashCode() => HashCodeCombiner.MixInt(tvy == null ? 0 : tvy.GetHashCode(), base.GetHashCode());
}
