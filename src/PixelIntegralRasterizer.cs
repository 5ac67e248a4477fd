/// <summary>
/// Colors a buffer by distance to a vector shape through a color transform, antialiasing only the
/// pixels whose distance range spans more than one transform index. AdaptiveRasterizer decides
/// which blocks are flat-filled; FillRegion and FillRegionMapped sample the rest, and in
/// supersampled mode SampleColor quarters a pixel recursively up to three levels and averages the
/// four results. Transform2.Unit is both the pruning range and the limits of the leaf test.
/// </summary>
internal sealed class PixelIntegralRasterizer : AdaptiveRasterizer<ColorBuffer>
{
    /* member declarations */
    internal readonly INumber Transform2;
    /// <summary>
    /// Unit bounds cached for the SampleColor leaf test.
    /// </summary>
    private readonly double upper;
    private readonly double lower;
    /* getters and setters */
    public override INumber Transform{get{return Transform2;}}
    /// <summary>
    /// True when the color at Unit.Max is not transparent; HasUpperBound below tests Unit.Min.
    /// </summary>
    public sealed override bool HasLowerBound{get{Interval unit = Transform2.Unit;
        
        return 
                    !PackedColor.IsTransparent(Transform2.ColorAt(unit.Max));}}
    public sealed override bool HasUpperBound{get{Interval unit = Transform2.Unit;
        
        return 
                    !PackedColor.IsTransparent(Transform2.ColorAt(unit.Min));}}

    /* public methods */
    public override Interval Next()
    {return Transform2.Unit;}

    /* protected methods */ 
    protected override void FillCell(ColorBuffer buffer, int x, 
                int y, int width, int height, double value)
    {
        buffer.FillValue(Transform2.ColorAt(value), x, y, width, height, 1);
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
        maxDistance = Transform2.Unit.Max / scale;
        
        int offset = buffer.Offset(x, y);
        
        if (supersample) {
            Point2 halfX, halfY;
            halfX = new Point2(stepX * 0.5, 0d);
            halfY = new Point2(0d, stepY * 0.5);
            
            // Half the pixel diagonal, bounding every distance SampleColor sees inside the pixel.
            double radius = GeometryUtil.Length(halfX.X, halfY.Y);
            double py = startY;
            for (int row = 0;  row < height; row++) {
                double px = startX;
                
                for (int column = 0;  column < width; column++) {
                    // Depth 3 allows at most 64 leaf samples per pixel.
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
                    // One distance per pixel, taken at px, py and scaled back to ramp units.
                    samples[offset + column] = Transform2.ColorAt(Field.Offset(px, 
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
        
        maxDistance = Transform2.Unit.Max / scale;
        
        int offset = buffer.Offset(x, y);
        
        if (supersample) {
            for (int row = 0;  row < height; row++) {
                for (int column = 0; column < width; column++) {
                    Point2 position, axisX, axisY;
                    // Derivatives give the pixel's axes in shape space; halved, they become the
                    // half-pixel vectors and their sum's length the bounding radius.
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
                    samples[offset + column] = Transform2.ColorAt(ShapeExtensions.MeasureLength(Field, transform.TransformPoint((double)column, (double)row, 
                                1d), maxDistance) * scale);
                }
                
                offset += stride;
            }
        }
    }

    /* constructors */
    internal  PixelIntegralRasterizer(IRouteFactory<ColorBuffer> owner, IVectorShape shape, INumber transform) : base(owner, shape, true)
    {
        Transform2 = transform;
        lower = transform.Unit.Min;
        upper = transform.Unit.Max;
    }

    /* private methods */
    [HotPath]private long SampleColor(int depth, double x, double y, Point2 halfX, Point2 halfY, 
                double radius, double scale, double maxDistance)
    {
        // The limit is widened by the radius so outer and inner below cover the whole circle.
        double distance = Field.Offset(x, y, maxDistance + 
                    radius);
        double outer = distance + radius;
        double inner = distance - radius;
        
        // Out of depth, or the whole circle lies on one side of the unit range: one sample at the
        // centre decides the color.
        if (depth == 0 || outer * scale <= lower || inner * scale >= upper) {
            return Transform2.ColorAt(distance * scale);
        }
        
        int outerIndex = (int)Transform2.IndexAt(
                    outer * scale);
        int innerIndex = (int)Transform2.IndexAt(
                    inner * scale);
        
        // Both ends of the circle map to the same index, so the pixel is sampled once at its
        // centre instead of being split.
        if (outerIndex == innerIndex) {
            return Transform2.ColorAt(distance * scale);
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
}
