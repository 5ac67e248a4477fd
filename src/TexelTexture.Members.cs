sealed partial class TexelTexture
{
    /// <summary>Equal when the texel streams have the same digest.</summary>
    public override bool Equals(IComparableKey other)
    {
        if (other == this)
            return true;
        if (!(other is TexelTexture other2))
            return false;
        return hash == other2.hash && streamId == other2.streamId;
    }
}
