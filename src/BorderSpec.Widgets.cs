/// <summary>The names panels use for the parts of a border: its width is the thickness, its offset the corner radius.</summary>
internal partial struct BorderSpec
{
    public int Thickness => Width;

    public int Radius => Offset;

    /// <summary>A one pixel border with square corners.</summary>
    public static BorderSpec Single => Thin;

    /// <summary>The corner style passed to DrawBorder: the corner radius.</summary>
    public int Style => Offset;

    /// <summary>No border, as components start.</summary>
    public static BorderSpec Default => None;
}
