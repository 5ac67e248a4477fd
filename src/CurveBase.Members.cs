/// <summary>The vector-like view of a curve: its kind, key count, keys and arc length.</summary>
internal abstract partial class CurveBase
{
    Kind IVectorLike.Category => Kind;
    int IVectorLike.Dimension => PointCount;
    bool IVectorLike.IsValid => HasTangents;
    double IVectorLike.Magnitude => Area;
    Interval IVectorLike.Frame => Domain;

    IVectorLike IVectorLike.Add(double x) => AddPoint(x);
    IVectorLike IVectorLike.Add(double x, double y) => AddPoint(x, y);
    IVectorLike IVectorLike.Add(double x, double y, double z) => AddPoint(x, y, z);
    IVectorLike IVectorLike.Add(double x, double y, double z, double w) => AddPoint(x, y, z, w);

    IVectorLike IVectorLike.Append(double x0, double y0) => AddPointWithTangents(x0, y0);
    IVectorLike IVectorLike.Append(double x0, double y0, double x1, double y1) => AddPointWithTangents(x0, y0, x1, y1);
    IVectorLike IVectorLike.Append(double x0, double y0, double x1, double y1, double x2, double y2) => AddPointWithTangents(x0, y0, x1, y1, x2, y2);
    IVectorLike IVectorLike.Append(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3) => AddPointWithTangents(x0, y0, x1, y1, x2, y2, x3, y3);

    double IVectorLike.Distance(double from, double to) => Advance(from, to);
}
