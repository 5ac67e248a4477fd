/// <summary>The interface names of the shape members.</summary>
abstract partial class ShapeBase2
{
    Rect2d IVectorShape.Origin => Bounds;

    bool IVectorShape.IsClosed => IsEmpty;

    bool IVectorShape.IsFilled => IsComplex;

    Boundaries<Rect2d> IVectorShape.Segments => Boundaries;

    Rect2d IVectorShape.Pivot => DefaultBounds;

    IVectorShape IVectorShape.Take(int index) => ChildAt(index);

    int ILayoutInfo.Width => EdgeCount;

    int ILayoutInfo.Height => WindingSign;

    CoordinateSystem ILayoutInfo.Anchor => Space;

    ArrayReader ILayoutInfo.Alignment => Filter;

    int ILayoutInfo.Depth => ChildCount2;

    int ILayoutInfo.Layer => TriangleCount;

    Alignment ILayoutInfo.Mode => Kind;

    StyleFlags2 ILayoutInfo.Style => FlagSet;

    int ILayoutInfo.Rank => VertexCount;

    protected static void Write(BinaryStream2 stream, CoordinateSystem space) => WriteSpace(stream, space);

    protected static void Write(BinaryStream2 stream, ArrayReader filter) => WriteFilter(stream, filter);

    /// <summary>The signed distance at (x, y) through the map, e.g. from value to raster channel.</summary>
    public double Evaluate(double x, double y, LinearMap map) => Offset(x, y) * map.Scale + map.Offset;
}
