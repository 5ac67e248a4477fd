/// <summary>
/// A shape that wraps one inner shape and forwards nearly every property and per-index query to it.
/// Clipping clips the inner shape and passes the result to the abstract Transform to be wrapped
/// again. It reports a single child, and every edge belongs to child 0.
/// </summary>
abstract class HeightmapDecorator : ShapeBase2 {
    protected IVectorShape inner;

    protected abstract IVectorShape Transform(IVectorShape shape);

    /// <summary>
    /// Bounds, EdgeCount, WindingSign and TriangleCount map to the inner members Origin, Width,
    /// Height and Layer.
    /// </summary>
    public override Rect2d Bounds {
        get {
            return inner.Origin;
        }
    }

    public override int EdgeCount {
        get {
            return inner.Width;
        }
    }

    public override int WindingSign {
        get {
            return inner.Height;
        }
    }

    public sealed override CoordinateSystem Space {
        get {
            return inner.Anchor;
        }
    }

    public override bool IsEmpty {
        get {
            return inner.IsClosed;
        }
    }

    public sealed override ArrayReader Filter {
        get {
            return inner.Alignment;
        }
    }

    public sealed override int ChildCount2 {
        get {
            return 1;
        }
    }

    public override int TriangleCount {
        get {
            return inner.Layer;
        }
    }

    public override Alignment Kind {
        get {
            return inner.Mode;
        }
    }

    public sealed override StyleFlags2 FlagSet {
        get {
            return inner.Style;
        }
    }

    public override Rect2d DefaultBounds {
        get {
            return inner.Pivot;
        }
    }

    public sealed override int VertexCount {
        get {
            return inner.Rank;
        }
    }

    public override ISerializable Decode(int version, BinaryStream2 stream) {
        // Reads back the single object that Encode writes.
        inner = (IVectorShape)(object)stream.ReadObject();
        return this;
    }

    public sealed override Size2 SampleAt(int index) {
        return inner.SampleAt(index);
    }

    public sealed override int CountAt(int index) {
        return inner.CountAt(index);
    }

    public sealed override int IndexOf(int index) {
        return inner.IndexOf(index);
    }

    public sealed override Size2 PointAt(int index) {
        return inner.PointAt(index);
    }

    /// <summary>
    /// Inverts the inner shape in place and returns this wrapper, not a new shape.
    /// </summary>
    public override IVectorShape Invert() {
        inner.Invert();
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream) {
        stream.WriteObject(inner);
    }

    /// <summary>
    /// Returns inner for any index, in line with ChildCount2 of 1.
    /// </summary>
    public sealed override IVectorShape ChildAt(int index) {
        return inner;
    }

    /// <summary>
    /// Matches by reference only: 0 for the wrapped shape, -1 for any other.
    /// </summary>
    public sealed override int Compare(IVectorShape shape) {
        if (!ReferenceEquals(shape, inner)) {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Every edge index maps to child 0 at the same position.
    /// </summary>
    public sealed override Size2 EdgeAt(int index) {
        return new Size2(0, index);
    }

    public sealed override Edge FrameAt(int index) {
        return inner.FrameAt(index);
    }

    public override double Weight(int index, StyleFlags2 flags) {
        return inner.Weight(index, flags);
    }

    public override Point2 VertexAt(int index) {
        return inner.VertexAt(index);
    }

    protected HeightmapDecorator(ReadContext context, IVectorShape inner = null) : base(context) {
        this.inner = inner;
    }

    protected sealed override IVectorShape TransformByFace(CoordinateSystem system) {
        return Transform(((IVectorTransforms)inner).Clip(system));
    }

    protected sealed override IVectorShape TransformByLabel(ArrayReader label) {
        return Transform(((IVectorTransforms)inner).ClipBy(label));
    }
}
