/*
 * Defines vector-valued noise nodes that evaluate a Vector3 at a point, write themselves to and
 * read themselves from a binary stream in a fixed field order, and rebuild a config tree from
 * their parameters. It also defines a family of collectors that walk a cell tree (up to four
 * children per cell), culling by distance to a view frame, screen error, material bitmasks or
 * per-vertex state, and either set cell flags or gather struct items. Gathering collectors derive
 * from a base that stores items in insertion order and exposes them through an indirect sort. A
 * flush clears the previous batch, runs the subclass's traversal through Apply, and then re-sorts,
 * so Count and ValueAt only reflect items gathered before the latest Rebuild.
 */
using System;

/// <summary>
/// Maps the child's output through a per-component affine step, child(p) * scale + offset. A scale
/// of exactly zero turns the node into the constant offset and drops the child.
/// </summary>
internal sealed class LinearVectorFunction : UnaryVectorFunction<IVectorFunction>
{
    public override ConfigValue ToConfigValue()
    {
        ConfigValue config;
        // Zero scale means the constructor stored a null child, so the config must be a plain
        // constant of the offset rather than anything built from the child.
        if (this.scale.IsExactly(0.0, 0.0, 0.0))
        {
            config = VectorFunctionFactory.Instance.Get().ConstantType.GetConfig().NewInstance().SetChild("value", Converter.Vector.ToValue(this.offset));
        }
        else
        {
            config = this.child.ToConfig();
            // The child config is wrapped first in an intersection op (Op evaluates it as
            // Multiply) and then in a union op (Add), matching Evaluate's multiply-then-add order.
            // Identity scale and zero offset are left out. For example, scale (2,2,2) and offset
            // (1,0,0) give union(intersection(child, 2), 1).
            if (!this.scale.IsExactly(1.0, 1.0, 1.0))
            {
                config = VectorFunctionFactory.Instance.Get().OpType.GetConfig().NewInstance().SetChild("noise", config).SetChild("op", VectorFunctionFactory.Instance.Get().opCodeMap.ToValue(Mode.intersection)).SetConfigured("other", VectorFunction.Create(this.scale));
            }
            if (!this.offset.IsExactly(0.0, 0.0, 0.0))
            {
                config = VectorFunctionFactory.Instance.Get().OpType.GetConfig().NewInstance().SetChild("noise", config).SetChild("op", VectorFunctionFactory.Instance.Get().opCodeMap.ToValue(Mode.union)).SetConfigured("other", VectorFunction.Create(this.offset));
            }
        }
        return config.Resolve(this);
    }
    public override IVectorFunction Add(IVectorFunction other)
    {
        // Numeric operands are folded into this node through Sum instead of adding another node.
        // Other operands take the base path.
        if (other.IsNumeric)
        {
            return this.Sum(new Vector3(1.0, 1.0, 1.0), other.Value);
        }
        return base.Add(other);
    }
    public override Vector3 Evaluate(double x, double y, double z)
    {
        // This check must come before touching the child, which is null when the scale is zero.
        // Example: child gives (1,2,3), scale (2,2,2), offset (0,1,0), result (2,5,6).
        if (this.scale.IsExactly(0.0, 0.0, 0.0))
        {
            return this.offset;
        }
        Vector3 value = this.child.Evaluate(x, y, z);
        return new Vector3(value.X * this.scale.X + this.offset.X, value.Y * this.scale.Y + this.offset.Y, value.Z * this.scale.Z + this.offset.Z);
    }
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        // Offset is read before scale, the same order Encode writes them. Swapping either side
        // would silently exchange the two vectors.
        this.offset = Vector3.Format.Read(stream);
        this.scale = Vector3.Format.Read(stream);
        return this;
    }
    public override bool Equals(IValueMarker other)
    {
        LinearVectorFunction function;
        // Requires the same concrete type, equal offset and scale, and equal base state.
        return (function = (other as LinearVectorFunction)) != null && this.offset.Equals(function.offset) && this.scale.Equals(function.scale) && base.Equals(other);
    }
    /// <summary>
    /// Applies a second affine step after this one. Per component, (v*s1 + o1)*s2 + o2 equals
    /// v*(s1*s2) + (o1*s2 + o2). Example: s1=2, o1=1 then s2=3, o2=4 gives scale 6, offset 7. The
    /// child is shared, not copied.
    /// </summary>
    public override INumericValue<Vector3> Combine(Vector3 scale, Vector3 offset)
    {
        Vector3 newScale = this.scale.Multiply(scale);
        Vector3 newOffset = this.offset.Multiply(scale).Add(offset);
        return new LinearVectorFunction(this.child, newScale, newOffset);
    }
    public override IVectorFunction Union(IVectorFunction other)
    {
        if (other.IsNumeric)
        {
            return this.Sum(other.Value, Vector3.Zero);
        }
        return base.Union(other);
    }
    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        Vector3.Format.Write(stream, this.offset);
        Vector3.Format.Write(stream, this.scale);
    }
    public override IVectorFunction Divide(IVectorFunction other)
    {
        if (other.IsNumeric)
        {
            // Numeric divisors are turned into their reciprocal before being folded through Sum.
            return this.Sum(new Vector3(1.0, 1.0, 1.0), other.Value.Reciprocal());
        }
        return base.Divide(other);
    }
    [Constructor]
    public LinearVectorFunction() : base(LinearVectorFunction.LinearTypeId)
    {
    }
    /// <summary>
    /// When the scale is exactly zero the child passed to the base is null. Every method that reads
    /// the child checks for zero scale first.
    /// </summary>
    internal LinearVectorFunction(IVectorFunction child, Vector3 scale, Vector3 offset) : base(LinearVectorFunction.LinearTypeId, scale.IsExactly(0.0, 0.0, 0.0) ? null : child)
    {
        this.scale = scale;
        this.offset = offset;
    }
    /// <summary>
    /// Each of the five vector node classes registers its own name and a distinct number here.
    /// </summary>
    public static readonly ReadContext LinearTypeId = new ComponentFormatOf<LinearVectorFunction>("VectorFunction_Linear", 87);
    private Vector3 offset;
    private Vector3 scale;
}

/// <summary>
/// Sums the child over several octaves. Each octave's weight is multiplied by amplitude and its
/// sample point by frequency.
/// </summary>
internal sealed class MultiSumVectorFunction : UnaryVectorFunction<IVectorFunction>
{
    public override ConfigValue ToConfigValue()
    {
        return VectorFunctionFactory.Instance.Get().MultiSumType.GetConfig().NewInstance().SetConfigured("noise", this.child).SetLong("octaves", this.octaves).SetNumber("amplitude", this.amplitude).SetNumber("frequency", this.frequency).Resolve(this);
    }
    public override Vector3 Evaluate(double x, double y, double z)
    {
        // Example: octaves 3, amplitude 0.5, frequency 2 samples p, 2p and 4p with weights 1, 0.5
        // and 0.25. With octaves zero or negative the loop does not run and the result is the zero
        // vector.
        double sumX = 0.0;
        double sumY = 0.0;
        double sumZ = 0.0;
        double weight = 1.0;
        for (int i = this.octaves; i > 0; i--)
        {
            Vector3 value = this.child.Evaluate(x, y, z);
            sumX += value.X * weight;
            sumY += value.Y * weight;
            sumZ += value.Z * weight;
            weight *= this.amplitude;
            // Coordinates are scaled after sampling, so the first octave always uses the caller's
            // point unchanged.
            x *= this.frequency;
            y *= this.frequency;
            z *= this.frequency;
        }
        return new Vector3(sumX, sumY, sumZ);
    }
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        // Reads octaves (int32), amplitude, then frequency, the order Encode writes them.
        this.octaves = stream.ReadInt32();
        this.amplitude = stream.ReadDouble();
        this.frequency = stream.ReadDouble();
        return this;
    }
    public override bool Equals(IValueMarker other)
    {
        MultiSumVectorFunction function;
        // Doubles are compared with exact equality, so values that differ only by rounding count
        // as different.
        return (function = (other as MultiSumVectorFunction)) != null && this.amplitude == function.amplitude && this.frequency == function.frequency && this.octaves == function.octaves && base.Equals(other);
    }
    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteInt32(this.octaves);
        stream.WriteDouble(this.amplitude);
        stream.WriteDouble(this.frequency);
    }
    [Constructor]
    public MultiSumVectorFunction() : base(MultiSumVectorFunction.MultiSumTypeId)
    {
    }
    internal MultiSumVectorFunction(int octaves, double amplitude, double frequency, IVectorFunction child) : base(MultiSumVectorFunction.MultiSumTypeId, child)
    {
        this.octaves = octaves;
        this.amplitude = amplitude;
        this.frequency = frequency;
    }
    public static readonly ReadContext MultiSumTypeId = new ComponentFormatOf<MultiSumVectorFunction>("VectorFunction_MultiSum", 88);
    private double amplitude;
    private double frequency;
    private int octaves;
}

/// <summary>
/// Combines two child functions per mode: union adds, intersection multiplies, difference
/// subtracts, and symmetric_difference normalizes the first result.
/// </summary>
internal sealed class OpVectorFunction : BinaryVectorFunction<IVectorFunction, IVectorFunction>
{
    private Mode mode;

    public override ConfigValue ToConfigValue()
    {
        return VectorFunctionFactory.Instance.Get().OpType.GetConfig().NewInstance().SetConfigured("noise", this.first).SetChild("op", VectorFunctionFactory.Instance.Get().opCodeMap.ToValue(this.mode)).SetConfigured("other", this.second).Resolve(this);
    }
    public override Vector3 Evaluate(double x, double y, double z)
    {
        Mode mode = this.mode;
        if (mode == Mode.union)
        {
            Vector3 value = this.first.Evaluate(x, y, z);
            return value.Add(this.second.Evaluate(x, y, z));
        }
        if (mode == Mode.symmetric_difference)
        {
            // This is the only mode that never evaluates the second child. It is therefore the one
            // mode where the constructor's default null second is not dereferenced.
            Vector3 value2 = this.first.Evaluate(x, y, z);
            return value2.Normalized();
        }
        if (mode == Mode.intersection)
        {
            Vector3 value3 = this.first.Evaluate(x, y, z);
            return value3.Multiply(this.second.Evaluate(x, y, z));
        }
        if (mode == Mode.difference)
        {
            Vector3 value4 = this.first.Evaluate(x, y, z);
            return value4.Subtract(this.second.Evaluate(x, y, z));
        }
        // Mode values outside the four handled cases are reported, and the zero-valued default
        // vector is returned.
        TinmanException.ReportUnknownItem("VectorFunction_Op.ComputeValue", "VectorFunctionOpCode", (int)this.mode);
        return default(Vector3);
    }
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        // The stored integer is cast without checking. An unknown value only shows up when
        // Evaluate reaches its reporting branch.
        this.mode = (Mode)stream.ReadInt32();
        return this;
    }
    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteInt32((int)this.mode);
    }
    /// <summary>
    /// Tries a mode-specific simplification of the two children: SimplifyAdd for union, SimplifyMin
    /// for difference, SimplifyMultiply for intersection. If that yields nothing usable as an
    /// IVectorFunction, or the mode has no helper, base.Zero() is used.
    /// </summary>
    public override INumericValue<Vector3> Zero()
    {
        Mode mode = this.mode;
        IVectorFunction result;
        if (mode != Mode.union)
        {
            if (mode != Mode.difference)
            {
                if (mode == Mode.intersection)
                {
                    // The as-cast yields null for a result that is not an IVectorFunction, which
                    // falls through to the base as well.
                    result = (SimplifyMultiply(this.first, this.second) as IVectorFunction);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            else
            {
                result = (SimplifyMin(this.first, this.second) as IVectorFunction);
                if (result != null)
                {
                    return result;
                }
            }
        }
        else
        {
            result = (SimplifyAdd(this.first, this.second) as IVectorFunction);
            if (result != null)
            {
                return result;
            }
        }
        return base.Zero();
    }
    [Constructor]
    public OpVectorFunction() : base(OpVectorFunction.OpTypeId)
    {
    }
    internal OpVectorFunction(IVectorFunction first, Mode mode, IVectorFunction second = null) : base(OpVectorFunction.OpTypeId, first, second)
    {
        this.mode = mode;
    }
    public static readonly ReadContext OpTypeId = new ComponentFormatOf<OpVectorFunction>("VectorFunction_Op", 89);
}

/// <summary>
/// Composes the two children by evaluating first at the point that second produces.
/// </summary>
internal sealed class TransformVectorFunction : BinaryVectorFunction<IVectorFunction, IVectorFunction>
{
    public override ConfigValue ToConfigValue()
    {
        return VectorFunctionFactory.Instance.Get().TransformType.GetConfig().NewInstance().SetChild("noise", this.first.ToConfig()).SetChild("other", this.second.ToConfig()).Resolve(this);
    }
    public override bool IsConstant
    {
        get
        {
            // If first is numeric its output ignores the point. If second is numeric, first is
            // always sampled at the same point. Either way the composition is constant.
            return this.first.IsNumeric || this.second.IsNumeric;
        }
    }
    public override Vector3 Evaluate(double x, double y, double z)
    {
        return this.first.Evaluate(this.second.Evaluate(x, y, z));
    }
    public override IVectorFunction Transform(IVectorFunction other)
    {
        // Pushes other through second and then first, then applies Unit to the result.
        return this.first.Transform(this.second.Transform(other)).Unit();
    }
    [Constructor]
    public TransformVectorFunction() : base(TransformVectorFunction.TransformTypeId)
    {
    }
    internal TransformVectorFunction(IVectorFunction first, IVectorFunction second) : base(TransformVectorFunction.TransformTypeId, first, second)
    {
    }
    public static readonly ReadContext TransformTypeId = new ComponentFormatOf<TransformVectorFunction>("VectorFunction_Transform", 90);
}

/// <summary>
/// Displaces the input point by a scalar child sampled at permuted, partly negated coordinates, one
/// sample per axis.
/// </summary>
internal sealed class WhirlVectorFunction : UnaryVectorFunction<IScalarFunction>
{
    public override ConfigValue ToConfigValue()
    {
        return VectorFunctionFactory.Instance.Get().WhirlType.GetConfig().NewInstance().SetChild("noise", this.child.ToConfig()).Resolve(this);
    }
    public override Vector3 Evaluate(double x, double y, double z)
    {
        // Each axis uses a different argument order, so the three offsets generally differ even
        // for the same child. A child that always returns c moves (x,y,z) to (x+c, y+c, z+c).
        double offsetX = this.child.Evaluate(y, z, -x);
        double offsetY = this.child.Evaluate(z, x, -y);
        double offsetZ = this.child.Evaluate(x, y, -z);
        return new Vector3(x + offsetX, y + offsetY, z + offsetZ);
    }
    public override bool Equals(IValueMarker other)
    {
        // Carries no fields of its own, so equality is the type check plus base equality.
        return other is WhirlVectorFunction && base.Equals(other);
    }
    public override IVectorFunction Transform(IVectorFunction other)
    {
        return NoiseFunctionExtensions.ToVector(this.child.Transform(other));
    }
    [Constructor]
    public WhirlVectorFunction() : base(WhirlVectorFunction.WhirlTypeId)
    {
    }
    internal WhirlVectorFunction(IScalarFunction child) : base(WhirlVectorFunction.WhirlTypeId, child)
    {
    }
    public static readonly ReadContext WhirlTypeId = new ComponentFormatOf<WhirlVectorFunction>("VectorFunction_Whirl", 91);
}

internal abstract partial class IndexedElementBase<T0> : TileSearchBase, IIndexedSource<T0>, ICountable, IScatterTarget, IProgressReporter, IPathHolder where T0 : struct, IOrderedValue<T0>
{
    /// <summary>
    /// Items are kept in insertion order in items, while order holds item indices sorted by
    /// comparison and ranks maps each item's Precision to its sorted position. All three start with
    /// capacity 256. Only Rebuild fills order and ranks, so items added since the last Rebuild are
    /// invisible to the sorted accessors.
    /// </summary>
    protected IndexedElementBase()
    {
        this.items = new ArrayList<T0>(256);
        this.order = new ArrayList<int>(256);
        this.ranks = new IntHashTable(256);
        this.comparison = new Comparison2<T0>(DefaultComparers<T0>.Default);
    }
    protected void Add(T0 item)
    {
        this.items.Add(item);
    }
    protected void Rebuild()
    {
        // order is rebuilt as the identity permutation 0..n-1 and then sorted in place through the
        // items. The items list itself never moves.
        this.order.ClearFast();
        for (int i = 0; i < this.items.Count; i++)
        {
            this.order.Add(i);
        }
        ArrayUtil2<T0>.SortIndirect(this.items.Items, this.order.Items, 0, this.items.Count, this.comparison);
        this.ranks.Clear();
        // Walks the sorted positions so that each stored rank is the item's position after
        // sorting.
        for (int j = 0; j < this.order.Count; j++)
        {
            T0 item = this.items.GetAt(this.order.GetAt(j));
            this.ranks.Put(item.Precision, j);
        }
    }
    public int Count
    {
        get
        {
            // Counts sorted entries rather than raw items, so it is zero after Reset until the
            // next Rebuild.
            return this.order.Count;
        }
    }
    public virtual void Reset()
    {
        // ranks is not cleared here. Stale keys stay answerable through Rank until the next
        // Rebuild clears them.
        this.items.Clear();
        this.order.ClearFast();
    }
    public virtual T0 ValueAt(int index)
    {
        // The index is a sorted position, translated through order into the insertion-order list.
        return this.items.GetAt(this.order.GetAt(index));
    }
    public int Rank(int key)
    {
        // -1 is passed as the fallback for keys not recorded by the last Rebuild.
        return this.ranks.Get(key, -1);
    }
    public int Select2(int index)
    {
        return this.items.GetAt(this.order.GetAt(index)).Rank;
    }
    public int Skip(int index)
    {
        return this.items.GetAt(this.order.GetAt(index)).Precision;
    }
    public bool Contains(int index)
    {
        // Unlike the sorted accessors, this indexes items in insertion order. Indices out of range
        // return true.
        return index < 0 || index >= this.items.Count || this.items.GetAt(index).IsPositive;
    }
    public override void Detach()
    {
        this.Reset();
        base.Detach();
    }
    private readonly ArrayList<T0> items;

    private readonly ArrayList<int> order;

    private readonly Comparison2<T0> comparison;

    private readonly IntHashTable ranks;
}

internal sealed partial class ProximityCollector : BatchedElementBase<MeshJob>, RangeTarget, IHasPrimary
{
    /// <summary>
    /// Gathers MeshJob items for cells near a view frame, descending the cell tree from each
    /// selected cell.
    /// </summary>
    public ViewFrame Volume
    {
        get
        {
            return this.volume;
        }
        set
        {
            this.volume = value;
        }
    }
    public double Radius
    {
        get
        {
            return this.radius;
        }
        set
        {
            // radiusFactor is cached from the radius here for Select. Assigning the field directly
            // would leave the factor stale.
            this.radius = value;
            this.radiusFactor = MathUtil.ScaleFactor(this.radius);
        }
    }
    public override void Attach(IDataSource source)
    {
        base.Attach(source);
        // Positions are read as three doubles per cell, sizes as one float per cell.
        this.positions = source.Cache.GetDoubles(VertexAttribute.Position);
        this.sizes = source.Cache.GetFloats(VertexAttribute.Size);
    }
    public override void Detach()
    {
        this.positions = null;
        this.sizes = null;
        base.Detach();
    }
    public override void Move(int cell, int edge)
    {
    }
    public override void Select(int cell)
    {
        // Culls a cell and its whole subtree when the scaled distance minus the cell size exceeds
        // the radius. Example: factor 1, distance 120, size 10, radius 100 gives 110 > 100, so the
        // cell is skipped.
        if (this.radiusFactor != 0.0)
        {
            int offset = cell * 3;
            if (this.radiusFactor * (double)this.volume.Distance((double)this.positions[offset], (double)this.positions[offset + 1], (double)this.positions[offset + 2]) - (double)this.sizes[cell] > this.radius)
            {
                return;
            }
        }
        if (!this.chunkData.IsLeaf(cell))
        {
            int mask = 0;
            // Children with a real index are visited. A child of -2 instead sets its bit in the
            // mask, so this cell is emitted covering just those quarters.
            for (int i = 0; i < 4; i++)
            {
                int child = this.chunkData.ChildAt(cell, i);
                if (child >= 0)
                {
                    this.Select(child);
                }
                else if (child == -2)
                {
                    mask |= 1 << i;
                }
            }
            // No -2 children means every part was handled by recursion or absent, so nothing is
            // added for this cell.
            if (mask == 0)
            {
                return;
            }
            this.Add(new MeshJob(cell, mask, this.currentEdge));
            this.chunkData.Mark(cell);
            return;
        }
        // A leaf is emitted whole, with all four bits (15) set.
        this.Add(new MeshJob(cell, 15, this.currentEdge));
        this.chunkData.Mark(cell);
    }
    protected override void ValidateState()
    {
        // Traversal needs the volume and both attribute arrays only when a radius is set. With
        // radius zero the check is skipped and Apply runs.
        if (this.radius != 0.0 && (this.volume == null || this.positions == null || this.sizes == null))
        {
            return;
        }
        this.Apply(Orientation.All);
    }
    private ViewFrame volume;

    private double radius;

    private double radiusFactor;

    private double[] positions;

    private float[] sizes;
}

internal abstract class BatchedElementBase<T0> : IndexedElementBase<T0>, IBatchSink<T0>, IFlushable, ICountable, IScatterTarget, IProgressReporter, IPathHolder, IIndexedSource<T0> where T0 : struct, IOrderedSink<T0>
{
    protected abstract void ValidateState();
    /// <summary>
    /// Reset must run first so the previous batch does not leak into this one. Rebuild must run
    /// last so Count and ValueAt see the items ValidateState just added.
    /// </summary>
    public void Flush()
    {
        this.Reset();
        this.ValidateState();
        base.Rebuild();
    }
    /// <summary>
    /// Writes items in sorted order. The optional predicate receives each item together with the
    /// unchanged argument.
    /// </summary>
    public void WriteBatch(Triangulator2 target, IGridState state, IndexedPredicate<T0> predicate = null, int argument = 0)
    {
        int count = this.Count;
        for (int i = 0; i < count; i++)
        {
            T0 item = this.ValueAt(i);
            if (predicate == null || predicate(item, argument))
            {
                item.Write(target, state);
            }
        }
    }
}

internal sealed partial class RayTracedSampler : BatchedElementBase<SampleEntry>, IFloatScalar, IPathHolder, IHasPrimary, IHasTertiary, RangeTarget
{
    /// <summary>
    /// Defaults: maxDepth 4, an all-ones active mask, and a threshold of 256, set through the
    /// property so thresholdSquared becomes 65536.
    /// </summary>
    public RayTracedSampler()
    {
        this.maxDepth = 4;
        this.bitSets = new ArrayList<long>(12);
        this.activeMask = -1L;
        this.Threshold = 256f;
    }
    public ViewFrame Region
    {
        get
        {
            return this.region;
        }
        set
        {
            this.region = value;
        }
    }
    public double Radius
    {
        get
        {
            return this.radius;
        }
        set
        {
            this.radius = value;
            this.radiusFactor = MathUtil.ScaleFactor(value);
        }
    }
    public int MaxDepth
    {
        set
        {
            this.maxDepth = value;
        }
    }
    /// <summary>
    /// Each entry is a group of material bits. Emit produces entries per group and records the
    /// group's list index as the entry's Slot.
    /// </summary>
    public IIndexedList<long> BitSets
    {
        get
        {
            return this.bitSets;
        }
    }
    public float Threshold
    {
        get
        {
            return this.threshold;
        }
        set
        {
            this.threshold = value;
            // The square is cached because screen error is compared against it directly, which
            // avoids a square root per cell.
            this.thresholdSquared = value * value;
        }
    }
    public CameraSettings Filter
    {
        get
        {
            return this.filter;
        }
        set
        {
            this.filter = value;
        }
    }
    public override void Attach(IDataSource source)
    {
        base.Attach(source);
        this.positions = (DoubleVec3)this.materialSource.GetAttribute(VertexAttribute.Position);
        this.sizes = this.materialSource.GetFloats(VertexAttribute.Size);
        // Error values are read at index cell << 1, so the array holds two floats per cell.
        this.errors = this.materialSource.GetFloats(VertexAttribute.Error);
        this.materialMasks = this.materialSource.GetLongs(VertexAttribute.MaterialMask);
    }
    public override void Detach()
    {
        this.positions = null;
        this.sizes = null;
        this.materialMasks = null;
        this.errors = null;
        base.Detach();
    }
    public override void Move(int cell, int edge)
    {
    }
    public override void Select(int cell)
    {
        if (this.Visit(cell))
        {
            return;
        }
        this.Emit(cell, 15, (this.materialMasks == null) ? 0L : (this.materialMasks[cell] & this.activeMask));
    }
    protected override void ValidateState()
    {
        // Without a region and a filter, nothing is traversed and activeMask keeps its previous
        // value (initially all ones).
        if (this.region == null || this.filter == null)
        {
            return;
        }
        // The active mask is the union of all groups. If no group has any bit set there is nothing
        // to emit, so traversal is skipped.
        this.activeMask = 0L;
        for (int i = 0; i < this.bitSets.Length; i++)
        {
            this.activeMask |= this.bitSets.GetAt(i);
        }
        if (this.activeMask == 0L)
        {
            return;
        }
        this.Apply(Orientation.All);
    }
    [HotPath]
    private long NextBits(long bits, out IntVector4 selection)
    {
        int first = -1;
        int second = -1;
        int third = -1;
        int fourth = -1;
        int found = 0;
        for (int i = 0; i < 64; i++)
        {
            long bit = 1L << i;
            if ((bits & bit) == 0L)
            {
                continue;
            }
            bits ^= bit;
            if (found == 0)
            {
                first = i;
            }
            else if (found == 1)
            {
                second = i;
            }
            else if (found == 2)
            {
                third = i;
            }
            else
            {
                fourth = i;
            }
            found++;
            // found is incremented before this test, so a maxDepth of zero or less never matches
            // and the cap of four applies.
            if (found == this.maxDepth || found == 4)
            {
                selection = new IntVector4(first, second, third, fourth);
                return bits;
            }
        }
        selection = new IntVector4(first, second, third, fourth);
        return 0L;
    }
    /// <summary>
    /// Returns true when the number of set bits is at most maxDepth. Example: five set bits with
    /// maxDepth 4 return false.
    /// </summary>
    private bool HasFewBits(long bits)
    {
        int remaining = this.maxDepth;
        while (bits != 0L)
        {
            if ((bits & 1L) != 0L && --remaining < 0)
            {
                return false;
            }
            // Masking with long.MaxValue clears the sign bit that the arithmetic shift copies in.
            // Without it a negative value would never reach zero and the loop would not end.
            bits = (bits >> 1 & 9223372036854775807L);
        }
        return true;
    }
    private void Emit(int cell, int mask, long bits)
    {
        // Without material masks there is exactly one entry: marked first, slot 0, and an all -1
        // selection.
        if (this.materialMasks == null)
        {
            this.chunkData.Mark(cell);
            this.Add(new SampleEntry(new MeshJob(cell, mask, this.currentEdge), true, 0, new IntVector4(-1, -1, -1, -1)));
            return;
        }
        for (int i = 0; i < this.bitSets.Length; i++)
        {
            // Each group's share of the bits is split into entries of up to maxDepth (at most
            // four) bits. A group that shares no bits adds nothing and does not mark the cell.
            long remaining = this.bitSets.GetAt(i) & bits;
            bool isFirst = true;
            while (remaining != 0L)
            {
                IntVector4 selection;
                remaining = this.NextBits(remaining, out selection);
                this.Add(new SampleEntry(new MeshJob(cell, mask, this.currentEdge), isFirst, i, selection));
                // Only the first entry of each group is flagged first. The cell is marked once per
                // group that produced entries.
                if (isFirst)
                {
                    isFirst = false;
                    this.chunkData.Mark(cell);
                }
            }
        }
    }
    private bool Visit(int cell)
    {
        long bits;
        if (this.materialMasks == null)
        {
            bits = 0L;
        }
        else
        {
            // With masks present, a cell whose materials miss every active group is skipped along
            // with its subtree.
            bits = (this.materialMasks[cell] & this.activeMask);
            if (bits == 0L)
            {
                return true;
            }
        }
        Vector3 position = this.positions.GetVector(cell);
        double size = (double)this.sizes[cell];
        double distance = (double)this.region.Distance(position);
        // The same distance cull as the proximity collector: scaled distance minus cell size must
        // not exceed the radius.
        if (this.radiusFactor * distance - size > this.radius)
        {
            return true;
        }
        int mask;
        // Because && binds tighter than ||, the cell is refined when the view point lies inside
        // it, or when its screen error exceeds the threshold and it carries more material bits
        // than maxDepth. Otherwise it is emitted whole with mask 15.
        if (distance < size || this.filter.ScreenError((double)this.errors[cell << 1], distance * distance, true) > this.thresholdSquared && !this.HasFewBits(bits))
        {
            mask = 0;
            for (int i = 0; i < 4; i++)
            {
                int child = this.chunkData.ChildAt(cell, i);
                // Children with a real index are visited recursively. Remaining children other
                // than -1 contribute their bit, so the cell is emitted only for those quarters.
                if (child != -1)
                {
                    if (child >= 0 && this.Visit(child))
                    {
                        continue;
                    }
                    mask |= 1 << i;
                }
            }
        }
        else
        {
            mask = 15;
        }
        if (mask == 0)
        {
            return true;
        }
        this.Emit(cell, mask, bits);
        return true;
    }
    private float[] errors;

    private ViewFrame region;

    private double radius;

    private double radiusFactor;

    private int maxDepth;

    private long activeMask;

    private readonly IIndexedList<long> bitSets;

    private long[] materialMasks;

    private float threshold;

    private float thresholdSquared;

    private DoubleVec3 positions;

    private float[] sizes;

    private CameraSettings filter;
}

[Flag]
[Inline]
[Tag]
internal partial struct SampleEntry : IOrderedSink<SampleEntry>, IOrderedValue<SampleEntry>, IComparable<SampleEntry>, IEquatable<SampleEntry>
{
    /// <summary>
    /// True when EdgeMask is zero or Direction is None.
    /// </summary>
    public bool IsTerminal
    {
        get
        {
            return this.EdgeMask == 0 || this.Direction == Orientation.None;
        }
    }
    /// <summary>
    /// NextBits fills the selection from X onward, so the highest non-negative slot gives the
    /// count. An all -1 selection, as produced when there are no material masks, still reports 1.
    /// Example: (3,7,-1,-1) gives 2.
    /// </summary>
    public int ActiveCount
    {
        get
        {
            if (this.Bits.W >= 0)
            {
                return 4;
            }
            if (this.Bits.Z >= 0)
            {
                return 3;
            }
            if (this.Bits.Y >= 0)
            {
                return 2;
            }
            return 1;
        }
    }
    /// <summary>
    /// isLeaf receives Emit's first-entry flag. It is true for the first entry of each bit group
    /// and for the single entry emitted without masks.
    /// </summary>
    internal SampleEntry(MeshJob cell, bool isLeaf, int slot, IntVector4 bits)
    {
        this.Cell = cell;
        this.IsLeaf = isLeaf;
        this.Slot = slot;
        this.Bits = bits;
    }
    public readonly bool IsLeaf;

    public readonly MeshJob Cell;

    public readonly int Slot;

    public readonly IntVector4 Bits;

    public static readonly SampleEntry Empty;
}

internal sealed partial class ShadowSampler : TileSearchBase, IResettable, IScatterTarget, IProgressReporter, IPathHolder, IFloatScalar, IHasPrimary, IHasTertiary, IFilter
{
    private float[] errors;

    private ViewFrame region;

    private double strength;

    private double angleOffset;

    private int nearSide;

    private int farSide;

    private Vector3 axisA;

    private Vector3 axisB;

    private bool useFilter;

    private float minDistance;

    private float threshold;

    private float thresholdSquared;

    private DoubleVec3 positions;

    private float[] sizes;

    private CameraSettings filter;

    /// <summary>
    /// Both axes start undefined, and Rewind does nothing until both have been assigned.
    /// </summary>
    public ShadowSampler()
    {
        this.Threshold = 256f;
        this.axisA = Vector3.Undefined;
        this.axisB = Vector3.Undefined;
    }
    public ViewFrame Region
    {
        get
        {
            return this.region;
        }
        set
        {
            this.region = value;
        }
    }
    public bool IsActive
    {
        get
        {
            // Needs a pending job and a positive strength.
            return base.HasJob && this.strength > 0.0;
        }
    }
    public Vector3 AxisA
    {
        set
        {
            // AxisA is normalized on assignment because Classify uses its dot product directly as
            // a cosine. AxisB is used as the apex point and is stored unchanged.
            this.axisA = value.Normalized();
        }
    }
    public Vector3 AxisB
    {
        set
        {
            this.axisB = value;
        }
    }
    public float MinDistance
    {
        get
        {
            return this.minDistance;
        }
        set
        {
            this.minDistance = value;
        }
    }
    public float Threshold
    {
        get
        {
            return this.threshold;
        }
        set
        {
            this.threshold = value;
            this.thresholdSquared = value * value;
        }
    }
    public CameraSettings Filter
    {
        get
        {
            return this.filter;
        }
        set
        {
            this.filter = value;
        }
    }
    public override void Attach(IDataSource source)
    {
        base.Attach(source);
        this.positions = (DoubleVec3)this.materialSource.GetAttribute(VertexAttribute.Position);
        this.sizes = this.materialSource.GetFloats(VertexAttribute.Size);
        this.errors = this.materialSource.GetFloats(VertexAttribute.Error);
    }
    public override void Detach()
    {
        this.positions = null;
        this.sizes = null;
        this.errors = null;
        base.Detach();
    }
    public void Rewind()
    {
        if (!this.IsActive)
        {
            return;
        }
        if (this.axisB.IsUndefined || this.axisA.IsUndefined)
        {
            return;
        }
        this.Apply(Orientation.All);
    }
    public override void Move(int cell, int edge)
    {
    }
    public override void Select(int cell)
    {
        // Filtering is decided once per root call and requires a region, a filter and a positive
        // threshold.
        this.useFilter = (this.region != null && this.filter != null && this.thresholdSquared > 0f);
        this.Visit(cell);
    }
    /// <summary>
    /// Classifies a bounding sphere against a cone with apex axisB along axisA. It returns farSide
    /// or nearSide when the sphere lies wholly on one side, and 0 when it straddles.
    /// </summary>
    private int Classify(Vector3 point, double size)
    {
        Vector3 delta = point.Subtract(this.axisB);
        // A sphere lying entirely behind the apex plane, measured along the signed axis, falls on
        // the far side without any angle test.
        if (delta.Dot(this.axisA) * (double)this.nearSide <= -size)
        {
            return this.farSide;
        }
        double factor = delta.LengthSquared;
        // An apex inside the sphere means the sphere straddles the cone.
        if (factor < size * size)
        {
            return 0;
        }
        factor = 1.0 / MathUtil.Sqrt(factor);
        // halfAngle is the sphere's angular radius seen from the apex. Example: size 1 at distance
        // 2 gives asin(0.5), 30 degrees, so a centre at 40 degrees after angleOffset is on the far
        // side.
        double halfAngle = MathUtil.Asin(size * factor);
        double angle = MathUtil.Acos(delta.Dot(this.axisA) * factor * (double)this.nearSide) - this.angleOffset;
        if (angle >= halfAngle)
        {
            return this.farSide;
        }
        if (angle <= -halfAngle)
        {
            return this.nearSide;
        }
        return 0;
    }
    private void Visit(int cell)
    {
        Vector3 position = this.positions.GetVector(cell);
        double size = (double)this.sizes[cell];
        int side = this.Classify(position, size);
        // Cells classified -1 get all four flags and are not descended.
        if (side == -1)
        {
            this.chunkData.SetFlags(cell, 15);
            return;
        }
        // Cells classified 1 that are smaller than a positive minDistance are dropped.
        if (side == 1 && this.minDistance > 0f && size < (double)this.minDistance)
        {
            return;
        }
        if (this.useFilter)
        {
            double distanceSquared = this.region.SquaredDistance(position);
            // Cells whose screen error falls below the squared threshold are not refined and get
            // no flags.
            if (this.filter.ScreenError((double)this.errors[cell << 1], distanceSquared, false) < (double)this.thresholdSquared)
            {
                return;
            }
        }
        int mask = 0;
        for (int i = 0; i < 4; i++)
        {
            int child = this.chunkData.ChildAt(cell, i);
            if (child != -1)
            {
                // A -2 child has no cell of its own, so its bounds are computed from the parent
                // and quarter index, and its bit is set if it classifies negative.
                if (child == -2)
                {
                    Bounds3 bounds = this.ComputeBounds(cell, i);
                    if (this.Classify(bounds.Center, bounds.Radius) < 0)
                    {
                        mask |= 1 << i;
                    }
                }
                else
                {
                    this.Visit(child);
                }
            }
        }
        // Flags are written even when the mask is zero.
        this.chunkData.SetFlags(cell, mask);
    }
}

internal sealed partial class ThresholdCollector : TileSearchBase, IResettable, IScatterTarget, IProgressReporter, IPathHolder
{
    private int[] states;

    public ThresholdCollector()
    {
    }
    public bool HasLevels
    {
        get
        {
            // Traversal needs a pending job and the per-vertex state array.
            return base.HasJob && this.states != null;
        }
    }
    public override void Attach(IDataSource source)
    {
        base.Attach(source);
        this.states = this.materialSource.GetInts(VertexAttribute.State);
    }
    public override void Detach()
    {
        this.states = null;
        base.Detach();
    }
    public void Rewind()
    {
        if (!this.HasLevels)
        {
            return;
        }
        this.Apply(Orientation.All);
    }
    public override void Move(int cell, int edge)
    {
        IntVector4 corners;
        // Fetches the four corner indices of this cell edge. The edge's flag bit is set when any
        // corner's state is below 4.
        this.heightSource.GetCorners(cell, edge, out corners);
        if (this.states[corners.X] < 4 || this.states[corners.Y] < 4 || this.states[corners.Z] < 4 || this.states[corners.W] < 4)
        {
            this.chunkData.SetFlags(cell, 1 << edge);
        }
    }
    public override void Select(int cell)
    {
        if (this.states == null)
        {
            return;
        }
        int state = this.states[cell];
        // State 2 flags all four edges at once. State 5 leaves the cell untouched. Any other state
        // is handled by VisitCell.
        if (state == 2)
        {
            this.chunkData.SetFlags(cell, 15);
            return;
        }
        if (state == 5)
        {
            return;
        }
        this.VisitCell(cell);
    }
}

[Inline]
[Flag]
[Tag]
internal partial struct SortableEntry : IEquatable<SortableEntry>, IComparable<SortableEntry>
{
    public int CompareTo(SortableEntry other)
    {
        // Ordering uses SortKey alone, so entries with equal keys compare equal whatever their
        // geometry or payload.
        return ArrayUtil.Compare(this.SortKey, other.SortKey);
    }
    internal SortableEntry(int sortKey, Vector32 start, Vector32 end, FloatVector4 leftNode, AffineMatrix payload, FloatVector4 rightNode)
    {
        this.SortKey = sortKey;
        this.Start = start;
        this.End = end;
        this.LeftNode = leftNode;
        this.Payload = payload;
        this.RightNode = rightNode;
    }
    public readonly FloatVector4 RightNode;

    public readonly int SortKey;

    public readonly FloatVector4 LeftNode;

    public readonly Vector32 Start;

    public readonly Vector32 End;

    public readonly AffineMatrix Payload;
}
