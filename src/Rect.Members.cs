using System;

internal readonly partial struct Rect
{
    public int Left => MinX;
    public int Top => MinY;

    /// <summary>The rectangle at (x, y) with the given width and height.</summary>
    public static Rect Create(int x, int y, int width, int height) => new Rect(x, y, x + width - 1, y + height - 1);

    /// <summary>The empty rectangle with Min above Max on both axes.</summary>
    public static readonly Rect None = Inverted;
}
