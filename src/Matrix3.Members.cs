using System;

/// <summary>Matrix3 as a projective map of the plane: (x, y, w) goes to (X / W, Y / W).</summary>
internal partial struct Matrix3
{
    /// <summary>True when every entry equals the other's.</summary>
    public bool Matches(Matrix3 other) => Equals(other);

    /// <summary>True when every entry is within rounding of the other's.</summary>
    public bool NearlyEquals(Matrix3 o)
    {
        return MathUtil.AreClose(M00, o.M00) && MathUtil.AreClose(M01, o.M01) && MathUtil.AreClose(M02, o.M02)
            && MathUtil.AreClose(M10, o.M10) && MathUtil.AreClose(M11, o.M11) && MathUtil.AreClose(M12, o.M12)
            && MathUtil.AreClose(M20, o.M20) && MathUtil.AreClose(M21, o.M21) && MathUtil.AreClose(M22, o.M22);
    }

    /// <summary>The point (x, y) with weight w through the map, divided by the resulting weight.</summary>
    public Point2 TransformPoint(double x, double y, double w)
    {
        double W = M20 * x + M21 * y + M22 * w;
        return new Point2((M00 * x + M01 * y + M02 * w) / W, (M10 * x + M11 * y + M12 * w) / W);
    }

    /// <summary>The image of (x, y) with the derivatives of the map along x and along y there.</summary>
    public Point2 TransformWithDerivatives(double x, double y, out Point2 axisX, out Point2 axisY)
    {
        double X = M00 * x + M01 * y + M02;
        double Y = M10 * x + M11 * y + M12;
        double W = M20 * x + M21 * y + M22;
        double w2 = W * W;
        axisX = new Point2((M00 * W - X * M20) / w2, (M10 * W - Y * M20) / w2);
        axisY = new Point2((M01 * W - X * M21) / w2, (M11 * W - Y * M21) / w2);
        return new Point2(X / W, Y / W);
    }

    /// <summary>
    /// The projective map of the unit square onto the quad: (0,0) to p00, (1,0) to p10, (1,1) to
    /// p11 and (0,1) to p01.
    /// </summary>
    public static Matrix3 FromCorners(Point2 p00, Point2 p10, Point2 p11, Point2 p01)
    {
        double sx = p00.X - p10.X + p11.X - p01.X;
        double sy = p00.Y - p10.Y + p11.Y - p01.Y;
        if (sx == 0.0 && sy == 0.0)
            return new Matrix3(p10.X - p00.X, p11.X - p10.X, p00.X, p10.Y - p00.Y, p11.Y - p10.Y, p00.Y, 0.0, 0.0, 1.0);
        double dx1 = p10.X - p11.X, dx2 = p01.X - p11.X;
        double dy1 = p10.Y - p11.Y, dy2 = p01.Y - p11.Y;
        double den = dx1 * dy2 - dx2 * dy1;
        double g = (sx * dy2 - dx2 * sy) / den;
        double h = (dx1 * sy - sx * dy1) / den;
        return new Matrix3(p10.X - p00.X + g * p10.X, p01.X - p00.X + h * p01.X, p00.X,
            p10.Y - p00.Y + g * p10.Y, p01.Y - p00.Y + h * p01.Y, p00.Y, g, h, 1.0);
    }

    /// <summary>The point with weight w through the map.</summary>
    public Point2 Apply(Point2 point, double w) => TransformPoint(point.X, point.Y, w);

    public Point2 Transform(double x, double y, double w) => TransformPoint(x, y, w);

    public Point2 Transform(Point2 point, double w) => TransformPoint(point.X, point.Y, w);
}

internal partial struct Matrix3
{
    /// <summary>The zero matrix, used as "no map set".</summary>
    public static readonly Matrix3 Empty = default(Matrix3);

    public Point2 Map(double x, double y, double w) => TransformPoint(x, y, w);
}

internal partial struct Matrix3
{
    /// <summary>The matrix itself, for callers that read a built basis as a plain matrix.</summary>
    public Matrix3 Matrix => this;
}
