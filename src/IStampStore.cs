/// <summary>Draws the sources it accepts into a color buffer.</summary>
internal interface IStampStore
{
    bool Accepts(IVersionStamp source);

    Rect2f GetBounds(IVersionStamp source);

    void Rasterize(IVersionStamp source, Rect2f area, ColorBuffer target, Rect region);
}
