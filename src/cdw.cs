/// <summary>An image read from data, <see cref="tvz"/>.</summary>
internal abstract class cdw : ced
{
    protected readonly IFlagged tvz;

    protected cdw(IFlagged source)
    {
        tvz = source;
    }

    protected override bool __n83fea13a858bd74a10e8e737(ced other) => base.__n83fea13a858bd74a10e8e737(other) && EqualityHelper<IFlagged>.AreEqual(tvz, ((cdw)other).tvz);

    public override int GetHashCode() => HashCodeCombiner.MixInt(tvz == null ? 0 : tvz.GetHashCode(), base.GetHashCode());
}
