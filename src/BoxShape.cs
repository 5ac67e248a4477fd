/*
 * An axis-aligned rectangle that gives a signed distance from a point. The distance is positive
 * outside, measured to the nearest side or corner, and negative inside, where it is the gap to the
 * closest side. OffsetDetailed finds the same distance and also names the nearest of the four
 * corners, numbered 0 = MinX/MinY, 1 = MaxX/MinY, 2 = MaxX/MaxY and 3 = MinX/MaxY, together with
 * blending weights. Encode writes the rectangle, a packed flag index and, when a flag is set, a
 * weight, and Decode reads them back in that order. TransformByFace and TransformByLabel make
 * copies with one constructor argument swapped.
 */
using System;
using System.Linq;

/// <summary>Box</summary>
sealed class BoxShape : ShapeBase
{
    public override ConfigValue ToConfig()
    {
        return ShapeCodec.Holder.Get().BoxShape.Create().NewInstance().SetChild("first", Converter.Instance.ToValue(box.BottomLeft)).SetChild("second", Converter.Instance.ToValue(box.TopRight)).SetChild("georef", ShapeCodec.WriteGeoref(Space)).SetChild("metadata", ShapeCodec.WriteMetadata(Filter)).SetNumber("value", weight).SetChild("type", ShapeFeature.DimensionSet.ToValue(flag)).Resolve(this);
    }

    public override Rect2d Bounds
    {
        get
        {
            return box;
        }
    }

    public override int EdgeCount
    {
        get
        {
            return 4;
        }
    }

    public override int WindingSign
    {
        get
        {
            return 1;
        }
    }

    public override int ChildCount
    {
        get
        {
            return 2;
        }
    }

    public override Alignment Kind
    {
        get
        {
            return Alignment.Signed;
        }
    }

    public override StyleFlags2 FlagSet
    {
        get
        {
            return flag;
        }
    }

    public override Rect2d DefaultBounds
    {
        get
        {
            return box;
        }
    }

    public override int VertexCount
    {
        get
        {
            return 4;
        }
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        // Defaults for version 1 data, which stores only the rectangle: no flag, and a weight of
        // NaN.
        box = Rect2d.Serializer.Read(stream);
        flag = StyleFlags2.None;
        weight = MathUtil.NaN;
        if (version > 1)
        {
            // Later versions store a packed flag index, and a weight follows only when the flag is
            // set, matching what Encode writes.
            flag = ShapeBase3.FlagFromIndex((int)ArrayUtil.ReadPacked((ByteReader)stream.Stream));
            if (flag != StyleFlags2.None) weight = stream.ReadDouble();
        }
        return this;
    }

    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        // Left of the box, a point beyond a corner is measured to that corner, for example a box
        // (0,0)-(10,10) and point (-3,-4) give Hypot(-3,-4) = 5. Otherwise it takes the horizontal
        // gap.
        if (x < box.MinX)
        {
            if (y < box.MinY) return GeometryUtil.Hypot(x - box.MinX, y - box.MinY);
            if (y > box.MaxY) return GeometryUtil.Hypot(x - box.MinX, y - box.MaxY);
            return (box.MinX - x);
        }
        if (x > box.MaxX)
        {
            if (y < box.MinY) return GeometryUtil.Hypot(x - box.MaxX, y - box.MinY);
            if (y > box.MaxY) return GeometryUtil.Hypot(x - box.MaxX, y - box.MaxY);
            return (x - box.MaxX);
        }

        // The point lies within the x-range, so only the vertical gap to the bottom or top side
        // remains.
        if (y < box.MinY) return (box.MinY - y);
        if (y > box.MaxY) return (y - box.MaxY);
        // Inside, dx and dy are the offsets from MinX and MinY, and Width - dx and Height - dy are
        // the gaps to the far sides. The smallest of the four is negated, so point (2,7) in a
        // 10x10 box gives -min(2,8,7,3) = -2.
        double dx, dy; return -MathUtil.Min(MathUtil.Min((dx = x - box.MinX), (box.Width - dx)), MathUtil.Min((dy = y - box.MinY), (box.Height - dy)));
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        // Width and height are used to turn a position along a side into a fraction from 0 to 1.
        double dx = box.Width;
        double dy = box.Height;
        if (x < box.MinX)
        {
            if (y < box.MinY)
            {
                // Beyond a corner, the edge names that single vertex with weight 1.
                edge = new Edge(0, 0, 0);
                weights = new Vector3(1, 0, 0);
                return GeometryUtil.Hypot(x - box.MinX, y - box.MinY);
            }
            if (y > box.MaxY)
            {
                edge = new Edge(3, 0, 0);
                weights = new Vector3(1, 0, 0);
                return GeometryUtil.Hypot(x - box.MinX, y - box.MaxY);
            }
            double distanceBias;
            // distanceBias is the fraction up the left side. The nearer vertex is listed first
            // with the larger weight, for example height 10 and y - MinY = 2 give 0.2, Edge(0,3)
            // and weights (0.8, 0.2).
            if ((distanceBias = (y - box.MinY) / dy) < 0.5)
            {
                edge = new Edge(0, 3, 0);
                weights = new Vector3(1 - distanceBias, distanceBias, 0);
            }
            else
            {
                edge = new Edge(3, 0, 0);
                weights = new Vector3(distanceBias, 1 - distanceBias, 0);
            }
            return box.MinX - x;
        }
        if (x > box.MaxX)
        {
            if (y < box.MinY)
            {
                edge = new Edge(1, 0, 0);
                weights = new Vector3(1, 0, 0);
                return GeometryUtil.Hypot(x - box.MaxX, y - box.MinY);
            }
            if (y > box.MaxY)
            {
                edge = new Edge(2, 0, 0);
                weights = new Vector3(1, 0, 0);
                return GeometryUtil.Hypot(x - box.MaxX, y - box.MaxY);
            }
            double distanceBias2;
            // Same split on the right side, between vertex 1 at the bottom and vertex 2 at the
            // top.
            if ((distanceBias2 = (y - box.MinY) / dy) < 0.5)
            {
                edge = new Edge(1, 2, 0);
                weights = new Vector3(1 - distanceBias2, distanceBias2, 0);
            }
            else
            {
                edge = new Edge(2, 1, 0);
                weights = new Vector3(distanceBias2, 1 - distanceBias2, 0);
            }
            return x - box.MaxX;
        }

        if (y < box.MinY)
        {
            double distanceBias3;
            // Below the box, the fraction runs along the bottom side from vertex 0 to vertex 1.
            if ((distanceBias3 = (x - box.MinX) / dx) < 0.5)
            {
                edge = new Edge(0, 1, 0);
                weights = new Vector3(1 - distanceBias3, distanceBias3, 0);
            }
            else
            {
                edge = new Edge(1, 0, 0);
                weights = new Vector3(distanceBias3, 1 - distanceBias3, 0);
            }
            return box.MinY - y;
        }
        if (y > box.MaxY)
        {
            double distanceBias4;
            // Above the box, the fraction runs along the top side from vertex 3 to vertex 2.
            if ((distanceBias4 = (x - box.MinX) / dx) < 0.5)
            {
                edge = new Edge(3, 2, 0);
                weights = new Vector3(1 - distanceBias4, distanceBias4, 0);
            }
            else
            {
                edge = new Edge(2, 3, 0);
                weights = new Vector3(distanceBias4, 1 - distanceBias4, 0);
            }
            return y - box.MaxY;
        }
        // toMaxX is the distance to MaxX and toMaxY the distance to MaxY. The checks below test the
        // left, top, right and bottom sides in that order, and the first one that matches wins a
        // tie.
        double toMaxX = dx - (x - box.MinX);
        double toMaxY = dy - (y - box.MinY);
        // Left side nearest: the gap to MinX is no larger than the other three gaps.
        if (x - box.MinX <= toMaxX && x - box.MinX <= y - box.MinY && x - box.MinX <= toMaxY)
        {
            double distanceBias5;
            // At exactly 0.5 both weights are 0.5, and only the order of the vertices depends on
            // this comparison.
            if ((distanceBias5 = (y - box.MinY) / dy) >= 0.5)
            {
                edge = new Edge(3, 0, 0);
                weights = new Vector3(distanceBias5, 1 - distanceBias5, 0);
            }
            else
            {
                edge = new Edge(0, 3, 0);
                weights = new Vector3(1 - distanceBias5, distanceBias5, 0);
            }
            return -(x - box.MinX);
        }
        // Top side nearest, which is the MaxY gap, checked only when the left test failed.
        if (x - box.MinX >= toMaxY && y - box.MinY >= toMaxY && toMaxX >= toMaxY)
        {
            double distanceBias6;
            if ((distanceBias6 = (x - box.MinX) / dx) > 0.5)
            {
                edge = new Edge(2, 3, 0);
                weights = new Vector3(distanceBias6, 1 - distanceBias6, 0);
            }
            else
            {
                edge = new Edge(3, 2, 0);
                weights = new Vector3(1 - distanceBias6, distanceBias6, 0);
            }
            return -toMaxY;
        }
        // Right side nearest, the MaxX gap.
        if (x - box.MinX >= toMaxX && toMaxX <= y - box.MinY && toMaxX <= toMaxY)
        {
            double distanceBias7;
            if ((distanceBias7 = (y - box.MinY) / dy) > 0.5)
            {
                edge = new Edge(2, 1, 0);
                weights = new Vector3(distanceBias7, 1 - distanceBias7, 0);
            }
            else
            {
                edge = new Edge(1, 2, 0);
                weights = new Vector3(1 - distanceBias7, distanceBias7, 0);
            }
            return -toMaxX;
        }
        // Remaining case: the bottom side is nearest, and the negated MinY gap is returned.
        double distanceBias8; if ((distanceBias8 = (x - box.MinX) / dx) > 0.5)
        {
            edge = new Edge(1, 0, 0);
            weights = new Vector3(distanceBias8, 1 - distanceBias8, 0);
        }
        else
        {
            edge = new Edge(0, 1, 0);
            weights = new Vector3(1 - distanceBias8, distanceBias8, 0);
        }
        return -(y - box.MinY);
    }

    public override Size2 SampleAt(int ord)
    {
        // Pairs vertex ord with the next one. The & applies after the +, so the index wraps, and
        // SampleAt(3) is (3, 0).
        return new Size2(ord, ord + 1 & 3);
    }

    public override int CountAt(int ord)
    {
        return ord + 1 & 3;
    }

    public override int IndexOf(int ord)
    {
        // Previous vertex: -1 & 3 is 3 in two's complement, so IndexOf(0) is 3.
        return ord - 1 & 3;
    }

    public override Size2 PointAt(int ord)
    {
        // Previous and next vertices around ord, for example PointAt(0) gives (3, 1).
        return new Size2(ord - 1 & 3, ord + 1 & 3);
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        Rect2d.Serializer.Write(stream, box);
        // The flag index is written on every call, and the weight only when a flag is set, which
        // is the layout Decode expects.
        ArrayUtil.WritePacked((ISerializableStream)stream.Stream, (long)ShapeBase3.IndexFromFlag(flag));
        if (flag != StyleFlags2.None) stream.WriteDouble(weight);
    }

    public override double Weight(int ord, StyleFlags2 requested)
    {
        // The weight is returned only for the exact stored flag, and any other request gets NaN.
        if (requested != flag) return MathUtil.NaN;
        return weight;
    }

    public override Point2 VertexAt(int index)
    {
        // Vertices are listed in the corner numbering used by OffsetDetailed. Any index other than
        // 0 to 2, including a negative one, returns the MinX/MaxY corner.
        switch (index)
        {
            case 0:
                return new Point2(box.MinX, box.MinY);
            case 1:
                return new Point2(box.MaxX, box.MinY);
            case 2:
                return new Point2(box.MaxX, box.MaxY);
            default:
                return new Point2(box.MinX, box.MaxY);
        }
    }

    protected override IVectorShape TransformByFace(CoordinateSystem space)
    {
        return new BoxShape(box, space, FillBrush, flag, weight);
    }

    protected override IVectorShape TransformByLabel(ArrayReader filter)
    {
        return new BoxShape(box, StrokeColor, filter, flag, weight);
    }

    /// <summary>Constructs a new instance</summary>
    [Constructor]
    public BoxShape()
        : base(Descriptor, null, null)
    {
    }

    /// <summary>Constructs a new instance</summary>
    internal BoxShape(Rect2d bounds, CoordinateSystem space, ArrayReader filter, StyleFlags2 flags, double weightValue)
        : base(Descriptor, space, filter)
    {
        box = bounds;
        weight = weightValue;
        flag = flags;
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<BoxShape>("Shape_Box", 104);

    /// <summary>
    /// This rectangle is reported as both Bounds and DefaultBounds.
    /// </summary>
    Rect2d box;

    /// <summary>
    /// NaN when Decode read no flag.
    /// </summary>
    double weight;

    StyleFlags2 flag;
}
