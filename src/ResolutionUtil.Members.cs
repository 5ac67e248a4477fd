using System;

internal static partial class ResolutionUtil
{
    /// <summary>Same as <see cref="Classify"/>: the transform of an axis-aligned scale, or -1.</summary>
    public static int FromScale(double sdx, double rdx, double sdy, double rdy) => Classify(sdx, rdx, sdy, rdy);

    /// <summary>
    /// Turns the point (x, y) about the centre (centerX, centerY) by the quarter turns of the
    /// transform; Rotate90 sends the x axis to the y axis. Other codes leave the point unchanged.
    /// </summary>
    public static Size2 Rotate(int x, int y, ErrorCode transform, int centerX, int centerY)
    {
        int dx = x - centerX;
        int dy = y - centerY;
        switch (transform)
        {
            case ErrorCode.Rotate90:
                return new Size2(centerX - dy, centerY + dx);
            case ErrorCode.Rotate270:
                return new Size2(centerX + dy, centerY - dx);
            case ErrorCode.Rotate180:
                return new Size2(centerX - dx, centerY - dy);
            default:
                return new Size2(x, y);
        }
    }
}
