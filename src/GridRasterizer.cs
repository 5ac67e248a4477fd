/// <summary>
/// Colors a buffer by distance to a vector shape through a color ramp, adding a dash pattern along
/// edges. AdaptiveRasterizer's subdivision decides which blocks are flat-filled; FillRegion and
/// FillRegionMapped sample each remaining pixel once or, when supersampled, through SampleColor,
/// which quarters a pixel recursively up to three levels and asks IsDash about the nearest edge the
/// shape reports. Ramp.Unit is both the pruning range and the limits of the leaf test.
/// </summary>
internal sealed class GridRasterizer :  AdaptiveRasterizer<ColorBuffer>
{
    /* member declarations */
    internal readonly INumber Ramp;
    internal readonly DashPattern Pattern;
    /// <summary>
    /// Ramp color at Unit.Min, returned by SampleColor for undashed samples at distance zero or
    /// less.
    /// </summary>
    private readonly long background;
    private readonly double upper;
    private readonly double lower;
    private readonly double phase;
    /// <summary>
    /// One entry per pattern slot; slots of odd-numbered segments are true.
    /// </summary>
    private readonly bool[] dashes;
    private readonly double period;

    /* getters and setters */
    public override INumber Transform{get{return Ramp;}}
    /// <summary>
    /// True when the ramp color at Unit.Max is not transparent; HasUpperBound below tests Unit.Min
    /// instead.
    /// </summary>
    public sealed override bool HasLowerBound{get{Interval unit = Ramp.Unit;
        
        return 
                    !PackedColor.IsTransparent(Ramp.ColorAt(unit.Max));}}
    public sealed override bool HasUpperBound{get{Interval unit = Ramp.Unit;
        
        return 
                    !PackedColor.IsTransparent(Ramp.ColorAt(unit.Min));}}

    /* public methods */
    public override Interval Next()
    {return Ramp.Unit;}

    /* protected methods */ 
    protected override void FillCell(ColorBuffer buffer, int x, 
                int y, int width, int height, double value)
    {
        buffer.FillValue(Ramp.ColorAt(value), x, y, width, height, 1);
    }

    protected override void FillRegion(ColorBuffer buffer, int x, 
                int y, int width, int height, double startX, double startY, double stepX, 
                double stepY, double scale, bool supersample)
    {
        // Throws InvalidCastException for a ColorBuffer that is not a SampleBuffer<long>.
        long[] samples = ((SampleBuffer<long>)buffer).Samples;
        double maxDistance;
        
        int stride = buffer.RowStride;
        
        // Unit.Max is in ramp units, so it is divided by scale to give the query limit in shape
        // units.
        maxDistance = Ramp.Unit.Max / scale;
        
        int offset = buffer.Offset(x, y);
        
        if (supersample) {
            Point2 halfX, halfY;
            halfX = new Point2(stepX * 0.5, 0d);
            halfY = new Point2(0d, stepY * 0.5);
            
            // Half the pixel diagonal, the circle SampleColor uses to bound distances across the
            // pixel.
            double radius = GeometryUtil.Length(halfX.X, halfY.Y);
            double py = startY;
            for (int row = 0;  row < height; row++) {
                double px = startX;
                
                for (int column = 0;  column < width; column++) {
                    // Depth 3 allows up to 4^3 = 64 leaf samples per pixel.
                    samples[offset + column] = SampleColor(3, px, py, halfX, halfY,
                                radius, scale, maxDistance);
                    
                    px += stepX;
                }
                
                offset += stride;
                py += stepY;
            }
        } else {
            double py = startY;
            
            for (int row = 0; row < height; row++) {
                double px = startX;
                
                for (int column = 0; column < width; column++) {
                    // One distance per pixel and no dash test on this path.
                    samples[offset + column] = Ramp.ColorAt(Field.Offset(px, 
                                py, maxDistance) * scale);
                    
                    px += stepX;
                }
                
                offset += stride;
                py += stepY;
            }
        }
    }

    protected override void FillRegionMapped(ColorBuffer buffer, int x, 
                int y, int width, int height, Matrix3 transform, double scale, bool supersample)
    {
        long[] samples = ((SampleBuffer<long>)buffer).Samples;
        double maxDistance;
        
        int stride = buffer.RowStride;
        
        maxDistance = Ramp.Unit.Max / scale;
        
        int offset = buffer.Offset(x, y);
        
        if (supersample) {
            for (int row = 0;  row < height; row++) {
                for (int column = 0; column < width; column++) {
                    Point2 position, axisX, axisY;
                    // Derivatives give the pixel's axes in shape space; halving them gives
                    // half-pixel vectors, and the length of their sum serves as the bounding
                    // radius.
                    position = transform.TransformWithDerivatives((double)column, (double)row, out axisX, out axisY);
                    axisX = axisX.Multiply(0.5);
                    axisY = axisY.Multiply(0.5);
                    
                    double radius = axisX.Add(axisY).Length;
                    samples[offset + column] = SampleColor(3, position.X, 
                                position.Y, axisX, axisY, radius, scale, maxDistance);
                }
                
                offset += stride;
            }
        } else {
            for (int row = 0; row < height; row++) {
                for (int column = 0; column < width; column++) {
                    samples[offset + column] = Ramp.ColorAt(ShapeExtensions.MeasureLength(Field, 
                                transform.TransformPoint((double)column, (double)row, 1d), maxDistance) * scale);
                }
                
                offset += stride;
            }
        }
    }

    /* constructors */
    internal  GridRasterizer(IRouteFactory<ColorBuffer> owner, IVectorShape shape, INumber ramp, DashPattern pattern) : base(owner, shape, true)
    {
        Ramp = ramp;
        Pattern = pattern;
        lower = ramp.Unit.Min;
        upper = ramp.Unit.Max;
        background = ramp.ColorAt(ramp.Unit.Min);
        // Example: segment lengths 3, 2 give dashes F, F, F, T, T and period 5.
        dashes = new bool[pattern.TotalLength];
        // Period is the pattern length, one output unit a slot; the offset is a phase, not a scale.
        period = pattern.TotalLength;
        // With truncation after adding -0.5, slot 0 covers position × repeats from 0 to 1.5 and
        // slot k ≥ 1 from k + 0.5 to k + 1.5.
        phase = -0.5;
        int position = 0;
        
        for (int segment = 0; segment < pattern.Count; segment++) {
            int length = pattern.GetLength(segment);
            while (length-- > 0) {
                dashes[position++] = segment % 2 != 0;
            }
        }
    }

    /* private methods */
    [HotPath]private long SampleColor(int depth, double x, double y, Point2 halfX, Point2 halfY,
                double radius, double scale, double maxDistance)
    {
        Edge edge;
        Vector3 weights;
        // The limit is widened by the radius so the bound test below sees the whole circle.
        double distance = Field.OffsetDetailed(x, y,
                    out edge, out weights, maxDistance + radius);
        double outer = distance + radius;
        double inner = distance - radius;
        
        // Stop at depth 0 or when the whole circle (distance ± radius, in ramp units) lies at or
        // below lower or at or above upper, since every sub-sample then falls on the same side of
        // the range.
        if (depth == 0 || outer * scale <= lower || inner * scale >= upper) {
            distance *= scale;
            
            // A dashed sample beyond lower takes the ramp color; otherwise non-positive and NaN
            // distances get background and positive ones 0.
            if (distance > lower && IsDash(scale, edge.X, edge.Y, weights.X)) {
                return Ramp.ColorAt(distance);
            }

            if (!(distance > 0d)) {
                return background;
            }
            
            return 0L;
        }
        
        depth--;
        Point2 quarterX = halfX.Multiply(0.5);
        Point2 quarterY = halfY.Multiply(0.5);
        radius *= 0.5;
        
        // Four children at ± quarter offsets along both axes, each with half the radius, averaged
        // with equal weight.
        return 
                    PackedColor.Average4(SampleColor(depth, x + quarterX.X
                    + quarterY.X, y + quarterX.Y + quarterY.Y, quarterX, quarterY, radius, scale
                    , maxDistance), 
                    SampleColor(depth, x - quarterX.X
                    + quarterY.X, y - quarterX.Y + quarterY.Y, quarterX, quarterY, radius, scale
                    , maxDistance), 
                    SampleColor(depth, x + quarterX.X
                    - quarterY.X, y + quarterX.Y - quarterY.Y, quarterX, quarterY, radius, scale
                    , maxDistance),
                    SampleColor(depth, x - quarterX.X
                    - quarterY.X, y - quarterX.Y - quarterY.Y, quarterX, quarterY, radius, scale
                    , maxDistance));
    }

    [HotPath]private bool IsDash(double scale, int from, int to, double position)
    {
        double length;
        int repeats;
        Point2 delta = Field.VertexAt(from);
        delta = delta.Subtract(Field.VertexAt(to));
        
        length = delta.Length * scale;
        // Whole patterns that fit on the edge in output units, at least one; times the slot count
        // it turns position into a slot. Example: length 12, period 5 gives 2 repeats and 10
        // slots; position 0.35 gives (int)(-0.5 + 3.5) = 3.
        repeats = MathUtil.Max(1, (int)MathUtil.Floor(length / period));
        
        repeats *= dashes.Length;
        
        return 
                    dashes[(int)(phase + position * repeats) % dashes.Length];
    }
}
