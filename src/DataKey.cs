/// <summary>A key of an image stored in data, <see cref="Data"/>, such as a file.</summary>
internal abstract class DataKey : ResourceKey
{
    protected readonly IFlagged Data;

    protected DataKey(IFlagged data)
    {
        Data = data;
    }

    protected override bool EqualsCore(ResourceKey other) => base.EqualsCore(other) && EqualityHelper<IFlagged>.AreEqual(Data, ((DataKey)other).Data);

    public override int GetHashCode() => HashCodeCombiner.MixInt(Data == null ? 0 : Data.GetHashCode(), base.GetHashCode());
}
