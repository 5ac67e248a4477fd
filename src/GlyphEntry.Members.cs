internal partial struct GlyphEntry
{
    public bool Equals(GlyphEntry other)
    {
        return Character == other.Character && ReferenceEquals(Bitmap, other.Bitmap) && Spacing.Equals(other.Spacing) && Order == other.Order;
    }
}
