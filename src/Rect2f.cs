/*
 * Single-precision axis-aligned rectangle kept as a min and max per axis. FromOriginAndSize turns
 * negative sizes into positive ones, Width and Height never go below zero, and Intersect doesn't
 * check for disjoint inputs, so its result can have min above max, which IsEmpty reports.
 */
using System;

#pragma warning disable 1591

/// <summary>
/// Axis-aligned rectangle with single precision, represented by min and max value.
/// </summary>
[Tag]
[Inline]
internal struct Rect2f : IEquatable<Rect2f>
{
    /// <summary>
    /// The fields are declared MinX, MaxX, MinY, MaxY, but the constructor takes minX, minY, maxX,
    /// maxY.
    /// </summary>
    public readonly float MinX;
    public readonly float MaxX;
    public readonly float MinY;
    public readonly float MaxY;

    public Vector2f TopRight
    {
        get { return new Vector2f(MaxX, MaxY); }
    }

    public float Height
    {
        // Clamped so that an inverted rectangle reports height 0 instead of a negative value.
        get { return MathUtil.Max(0f, MaxY - MinY); }
    }

    /// <summary>
    /// Returns whether this rectangle has no area.
    /// </summary>
    public bool IsEmpty
    {
        // A zero-width or zero-height rectangle counts as empty; NaN bounds make every comparison
        // false, so they are not empty.
        get { return MinX >= MaxX || MinY >= MaxY; }
    }

    public bool IsWithinLimits
    {
        get
        {
            return MinX >= Inverted.MinX && MinY >= Inverted.MinY && MaxX <= Inverted.MaxX && MaxY <= Inverted.MaxY;
        }
    }

    public Vector2f BottomLeft
    {
        get { return new Vector2f(MinX, MinY); }
    }

    public float Width
    {
        get { return MathUtil.Max(0f, MaxX - MinX); }
    }

    /// <summary>
    /// Creates a rectangle from an origin and a size; negative sizes are flipped.
    /// </summary>
    [HotPath]
    public static Rect2f FromOriginAndSize(float x, float y, float width, float height)
    {
        // A negative size moves the origin back: x 10 with width -4 becomes x 6 with width 4,
        // covering 6 to 10.
        if (width < 0f)
        {
            x += width;
            width = -width;
        }
        if (height < 0f)
        {
            y += height;
            height = -height;
        }
        return new Rect2f(x, y, x + width, y + height);
    }

    [HotPath]
    public bool Equals(Rect2f other)
    {
        // Exact comparison: NaN is never equal to itself, and -0 equals 0.
        return MinX == other.MinX && MinY == other.MinY && MaxX == other.MaxX && MaxY == other.MaxY;
    }

    /// <summary>
    /// Returns the intersection of both rectangles.
    /// </summary>
    public Rect2f Intersect(Rect2f other)
    {
        // Disjoint inputs such as X ranges [0,1] and [2,3] give MinX 2 and MaxX 1; IsEmpty is then
        // true and Width is 0.
        return new Rect2f(MathUtil.Max(other.MinX, MinX), MathUtil.Max(other.MinY, MinY), MathUtil.Min(other.MaxX, MaxX), MathUtil.Min(other.MaxY, MaxY));
    }

    [HotPath]
    public override string ToString()
    {
        return TextBuilder.CreateWriter("[#,#|#,#]")
            .Arg(MinX, NumberStyle.Default)
            .Arg(MinY, NumberStyle.Default)
            .Arg(MaxX, NumberStyle.Default)
            .Arg(MaxY, NumberStyle.Default);
    }

    internal Rect2f(float minX, float minY, float maxX, float maxY)
    {
        MinX = minX;
        MinY = minY;
        MaxX = maxX;
        MaxY = maxY;
    }

    public static readonly IDeserializer<Rect2f> Serializer = new Rect2fSerializer();

    /// <summary>
    /// All four bounds are zero, so IsEmpty is true.
    /// </summary>
    public static readonly Rect2f Empty = default(Rect2f);

    /// <summary>
    /// Min sits at float.MaxValue and max at -float.MaxValue, so IsEmpty is true.
    /// </summary>
    public static readonly Rect2f Inverted = new Rect2f(float.MaxValue, float.MaxValue, -float.MaxValue, -float.MaxValue);

    public static readonly Rect2f Unbounded = new Rect2f(-float.MaxValue, -float.MaxValue, float.MaxValue, float.MaxValue);
}
