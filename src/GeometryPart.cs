/// <summary>
/// One run of points of a single kind, stored as four-component vectors. PointFlags reports whether
/// any point has a finite Z or W, and stops scanning once both have been found.
/// </summary>
internal sealed class GeometryPart
{
    // Fields

    public readonly int Kind;

    /// <summary>
    /// Points are stored as x, y, z, w; missing z or w values are NaN.
    /// </summary>
    public readonly IIndexedList<DoubleVector4> points;

    // Constructors

    internal GeometryPart(int kind)
    {
        this.Kind = kind;
        this.points = new ArrayList<DoubleVector4>(12);
    }

    // Properties

    public StyleFlags2 PointFlags
    {
        get
        {
            StyleFlags2 flags = StyleFlags2.None;

            for (int i = 0; i < this.points.Length && flags != (StyleFlags2.Z | StyleFlags2.W); i++)
            {
                DoubleVector4 point = this.points.GetAt(i);

                // Finiteness is the presence test, so a NaN or infinite component counts as
                // absent.
                if (MathUtil.IsFinite(point.Z))
                {
                    flags |= StyleFlags2.Z;
                }

                if (MathUtil.IsFinite(point.W))
                {
                    flags |= StyleFlags2.W;
                }
            }

            return flags;
        }
    }
}
