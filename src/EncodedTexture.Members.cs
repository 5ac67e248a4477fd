internal sealed partial class EncodedTexture
{
    /// <summary>Equal when the blobs have the same digest and the pixel formats match.</summary>
    public override bool Equals(IComparableKey other)
    {
        if (other == this)
            return true;
        if (!(other is EncodedTexture other2))
            return false;
        if (m_hashCode != other2.m_hashCode)
            return false;
        return m_png == other2.m_png && Equals(m_pixelFormat, other2.m_pixelFormat);
    }
}
