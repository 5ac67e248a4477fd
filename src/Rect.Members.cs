using System;

internal readonly partial struct Rect
{
    public int Left => MinX;
    public int Top => MinY;

    /// <summary>The rectangle at (x, y) with the given width and height.</summary>
    public static Rect Create(int x, int y, int width, int height) => new Rect(x, y, x + width - 1, y + height - 1);

    /// <summary>The empty rectangle with Min above Max on both axes.</summary>
    public static readonly Rect None = Inverted;

    /// <summary>The edge past the last column (Left + Width).</summary>
    public int Right => MaxX + 1;

    /// <summary>The edge past the last row (Top + Height).</summary>
    public int Bottom => MaxY + 1;

    public int LeftEdge => Left;
    public int TopEdge => Top;
    public int RightEdge => Right;
    public int BottomEdge => Bottom;

    /// <summary>The top-left corner.</summary>
    public Size2 Location => new Size2(MinX, MinY);

    /// <summary>The rectangle from the edges (right and bottom exclusive).</summary>
    public static Rect FromEdges(int left, int top, int right, int bottom) => new Rect(left, top, right - 1, bottom - 1);

    /// <summary>Grown outwards by the given amounts on each side (negative amounts shrink it).</summary>
    public Rect Inflate(int left, int top, int right, int bottom) => new Rect(MinX - left, MinY - top, MaxX + right, MaxY + bottom);

    /// <summary>Contains every point.</summary>
    public static Rect Infinite => Everything;

    /// <summary>The rectangle at (x, y) reaching to the client extent (width, height) of a window.</summary>
    public static Rect FromBounds(int x, int y, int width, int height) => FromSize(x, y, width, height);

    /// <summary>Same as <see cref="Location"/>.</summary>
    public Size2 Origin => Location;
}

internal readonly partial struct Rect
{
    /// <summary>The rectangle spanned by two corner points given in any order.</summary>
    public static Rect FromPoints(int x1, int y1, int x2, int y2) => FromCorners(x1, y1, x2, y2);
}
