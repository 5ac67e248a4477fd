/// <summary>The names the canvas code uses for the bounds and their factories.</summary>
internal readonly partial struct FaceBounds
{
    public static FaceBounds qaa => Empty;

    public static FaceBounds qab => Inverted;

    public long qad => MinX;

    public long qae => MaxX;

    public long qaf => MinY;

    public long qag => MaxY;

    public LongVector2 akyg => MinCorner;

    public static FaceBounds qai(long x, long y, long width, long height) => FromSize(x, y, width, height);
}
