using System;

/// <summary>The names the image readers use for the pixel transforms.</summary>
internal static partial class ResolutionUtil
{
    /// <summary>Same as TransformPoint: the vector (x, y) under the transform, about (cx, cy).</summary>
    public static Size2 TransformVector(int x, int y, ErrorCode transform, int cx, int cy) => TransformPoint(x, y, transform, cx, cy);

    public static Size2 Transform(int x, int y, ErrorCode transform, int cx, int cy) => TransformPoint(x, y, transform, cx, cy);

    /// <summary>The pixel (x, y) of a maxX + 1 by maxY + 1 raster under the transform (see TransformRect).</summary>
    public static Size2 MapPixel(int x, int y, ErrorCode transform, int maxX, int maxY) => TransformRect(x, y, transform, maxX + 1, maxY + 1);

    /// <summary>True when the transform swaps the x and y axes.</summary>
    public static bool IsTransposed(ErrorCode transform) => SwapsAxes(transform);

    public static ErrorCode Combine(ErrorCode first, ErrorCode second) => Compose(first, second);
}
