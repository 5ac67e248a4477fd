/// <summary>
/// A shape built from a left and a right child. Its properties merge those of the two children, and
/// its vertex, edge and weight indices run through all of left's entries before right's. Clipping
/// clips the relevant children and passes them to the abstract Combine, which builds the new shape.
/// The merged Filter is cached until Decode replaces the children.
/// </summary>
abstract class HeightmapCombiner : ShapeBase2 {
    protected IVectorShape left;
    protected IVectorShape right;
    private ArrayReader filter;

    protected abstract IVectorShape Combine(IVectorShape first, IVectorShape second);

    /// <summary>
    /// A child with the Empty system defers to the other, and two non-empty systems that differ
    /// merge to Empty.
    /// </summary>
    public sealed override CoordinateSystem Space {
        get {
            CoordinateSystem first = left.Anchor;
            CoordinateSystem second = right.Anchor;
            if (!first.Equals((INamedItem)CoordinateSystem.Empty)) {
                if (second.Equals((INamedItem)CoordinateSystem.Empty)) {
                    return first;
                }
            } else if (!second.Equals((INamedItem)CoordinateSystem.Empty)) {
                return second;
            }
            if (!first.Equals((INamedItem)second)) {
                return CoordinateSystem.Empty;
            }
            return first;
        }
    }

    public override bool IsEmpty {
        get {
            // Counts as empty only when both children are closed.
            return left.IsClosed && right.IsClosed;
        }
    }

    /// <summary>
    /// Differing non-empty alignments become a two-item named array, "first" then "second", which
    /// is the form TransformByLabel splits back between the children.
    /// </summary>
    public sealed override ArrayReader Filter {
        get {
            if (filter == null) {
                ArrayReader first = left.Alignment;
                ArrayReader second = right.Alignment;
                if (first.IsEmpty) {
                    if (second.IsEmpty) {
                        filter = ArrayBuilder.Empty;
                    } else {
                        filter = second;
                    }
                } else if (second.IsEmpty || first.Equals(second)) {
                    filter = first;
                } else {
                    filter = new ArrayBuilder().Reserve(2).Add("first", first, (string)null).Add("second", second, (string)null);
                }
            }
            return filter;
        }
    }

    public sealed override int ChildCount2 {
        get {
            return 2;
        }
    }

    public sealed override StyleFlags2 FlagSet {
        get {
            return left.Style | right.Style;
        }
    }

    public override Rect2d DefaultBounds {
        get {
            return left.Pivot.Union(right.Pivot);
        }
    }

    public sealed override int VertexCount {
        get {
            return left.Rank + right.Rank;
        }
    }

    public override ISerializable Decode(int version, BinaryStream2 stream) {
        base.Decode(version, stream);
        left = (IVectorShape)(object)stream.ReadObject();
        right = (IVectorShape)(object)stream.ReadObject();
        // The cached Filter was built from the old children, so it is dropped here.
        filter = null;
        return this;
    }

    /// <summary>
    /// Writes left then right, the order in which Decode reads them back.
    /// </summary>
    public override void Encode(int version, BinaryStream2 stream) {
        stream.WriteObject(left);
        stream.WriteObject(right);
    }

    /// <summary>
    /// Any index other than 0 selects right.
    /// </summary>
    public sealed override IVectorShape ChildAt(int index) {
        if (index != 0) {
            return right;
        }
        return left;
    }

    /// <summary>
    /// Matches by reference only: 0 for left, 1 for right, -1 for any other shape.
    /// </summary>
    public sealed override int Compare(IVectorShape shape) {
        if (!ReferenceEquals(shape, left)) {
            if (!ReferenceEquals(shape, right)) {
                return -1;
            }
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Maps a flat index to (child, local index); with left.Rank 3, index 4 gives (1, 1). Weight
    /// and VertexAt split indices the same way.
    /// </summary>
    public sealed override Size2 EdgeAt(int index) {
        int count = left.Rank;
        if (index < count) {
            return new Size2(0, index);
        }
        return new Size2(1, index - count);
    }

    public override double Weight(int index, StyleFlags2 flags) {
        int count = left.Rank;
        if (index < count) {
            return left.Weight(index, flags);
        }
        return right.Weight(index - count, flags);
    }

    public override Point2 VertexAt(int index) {
        int count = left.Rank;
        if (index < count) {
            return left.VertexAt(index);
        }
        return right.VertexAt(index - count);
    }

    protected HeightmapCombiner(ReadContext context, IVectorShape left = null, IVectorShape right = null) : base(context) {
        this.left = left;
        this.right = right;
    }

    /// <summary>
    /// When exactly one child has a non-empty system, only that child is clipped and the other is
    /// reused unchanged; otherwise both are clipped.
    /// </summary>
    protected sealed override IVectorShape TransformByFace(CoordinateSystem system) {
        CoordinateSystem first = left.Anchor;
        CoordinateSystem second = right.Anchor;
        if (!first.Equals((INamedItem)CoordinateSystem.Empty)) {
            if (second.Equals((INamedItem)CoordinateSystem.Empty)) {
                return Combine(((IVectorTransforms)left).Clip(system), right);
            }
        } else if (!second.Equals((INamedItem)CoordinateSystem.Empty)) {
            return Combine(left, ((IVectorTransforms)right).Clip(system));
        }
        IVectorShape clippedLeft = ((IVectorTransforms)left).Clip(system);
        IVectorShape clippedRight = ((IVectorTransforms)right).Clip(system);
        return Combine(clippedLeft, clippedRight);
    }

    protected sealed override IVectorShape TransformByLabel(ArrayReader label) {
        ArrayReader first = left.Alignment;
        ArrayReader second = right.Alignment;
        IVectorShape clippedLeft, clippedRight;
        // Equal alignments, or a label not in the combined form, fall through to clipping both
        // children by the whole label.
        if (!first.Equals(second)) {
            if (first.IsEmpty) {
                return Combine(left, ((IVectorTransforms)right).ClipBy(label));
            }
            if (second.IsEmpty) {
                return Combine(((IVectorTransforms)left).ClipBy(label), right);
            }
            // A label shaped like the combined Filter is split, with item 0 going to left and item
            // 1 to right.
            if (label.IsNamed && label.Count == 2 && label.NameAt(0) == "first" && label.NameAt(1) == "second") {
                clippedLeft = ((IVectorTransforms)left).ClipBy(label.ItemAt(0));
                clippedRight = ((IVectorTransforms)right).ClipBy(label.ItemAt(1));
                return Combine(clippedLeft, clippedRight);
            }
        }
        clippedLeft = ((IVectorTransforms)left).ClipBy(label);
        clippedRight = ((IVectorTransforms)right).ClipBy(label);
        return Combine(clippedLeft, clippedRight);
    }
}
