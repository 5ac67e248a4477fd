/// <summary>
/// Shared driver for raster projections. Apply and ApplyFour take a source grid coordinate, adjust
/// it for the source grid's shape and kind, pass it to the subclass's ProjectToCube, then adjust
/// the result for the target grid. Point grids need no shift. Area cube grids shift by half a cell
/// in face coordinates, and area rect grids by half a cell in x and y. Rect values go through the
/// WrapOrClamp transforms unless PixelCentered is set, and a rejected value returns a Maximum
/// marker. Invert asks the factory that built this pair for the opposite pair.
/// </summary>
abstract class RasterProjectionBase : ProjectionBase
{
    protected readonly bool PixelCentered;
    protected WrapOrClamp SourceXTransform;
    protected WrapOrClamp SourceYTransform;
    protected WrapOrClamp TargetXTransform;
    protected WrapOrClamp TargetYTransform;
    /// <summary>
    /// Kept so that Invert can ask the same factory, with the same reversed flag, for the opposite
    /// pair.
    /// </summary>
    private readonly ITransformSource factory;
    private readonly bool reversed;
    private readonly bool sourceIsCube;
    /// <summary>
    /// 0 for a point grid, 1 for an area cube grid, -1 for an area rect grid; see the constructor.
    /// </summary>
    private readonly int sourceOffset;
    private readonly bool targetIsCube;
    private readonly int targetOffset;
    public override WrapOrClamp SourceX => SourceXTransform;
    public override WrapOrClamp SourceY => SourceYTransform;
    public override WrapOrClamp TargetX => TargetXTransform;
    public override WrapOrClamp TargetY => TargetYTransform;
    public sealed override ITransformPair Invert()
    {
        try
        {
            // In both branches, the factory's hook gets this target grid as its source and this
            // source grid as its target. A reversed pair passes the grids unchanged because Blend
            // swaps them again when reversed is set.
            return reversed
                ? factory.Compose(SourceGrid, TargetGrid, reversed, PixelCentered)
                : factory.Compose(TargetGrid, SourceGrid, reversed, PixelCentered);
        }
        catch (GeorefException exception)
        {
            // The factory failed to build the inverse of a pair it built itself; this is reported
            // and null is returned.
            TinmanException.ReportImpossible("MapProjection.Reverse", exception);
            return default;
        }
    }
    public sealed override Vector3 Apply(double x, double y, double z)
    {
        Vector3 result;
        // Area cube source: finds the face cell holding the point and moves it by +0.5 in face
        // coordinates before projecting.
        if (sourceOffset > 0)
        {
            CubeDirection direction = CubemapMath.PointToCubeFace(x, y, z, this.SourceGrid.Extent);
            result = CubemapMath.FaceCoordToCube(direction.U + 0.5, direction.V + 0.5, direction.Face, SourceGrid.Extent);
            result = ProjectToCube(result.X, result.Y, result.Z);
        }
        else if (sourceOffset == 0 && sourceIsCube)
        {
            result = ProjectToCube(x, y, z);
        }
        else
        {
            // Rect source: an area grid adds 0.5, so cell 3 becomes 3.5. With PixelCentered, the
            // value is used without normalising and cannot be rejected.
            double offset = sourceOffset < 0 ? 0.5 : 0.0;
            if (this.PixelCentered)
            {
                x += offset;
                y += offset;
            }
            else
            {
                // Both axes are normalised in place, and a negative result on either axis means
                // the point is outside the source grid.
                if ((x = SourceXTransform.Normalize(x + offset)) < 0.0 || (y = SourceYTransform.Normalize(y + offset)) < 0.0)
                {
                    return Vector3.Maximum;
                }
            }
            // A rect coordinate is planar, so z is 0.
            result = ProjectToCube(x, y, 0.0);
        }
        if (targetOffset > 0)
        {
            // Area cube target: subtracts 0.5 in face coordinates, the reverse of the source
            // shift.
            CubeDirection direction = CubemapMath.VectorToCubeFace(result, TargetGrid.Extent);
            return CubemapMath.FaceCoordToCube(direction.U - 0.5, direction.V - 0.5, direction.Face, TargetGrid.Extent);
        }
        else if (this.targetOffset == 0 && this.targetIsCube)
        {
            return result;
        }
        else
        {
            // Rect target: the result is quantised and then normalised, and an area grid subtracts
            // 0.5 to go from cell centre back to cell index.
            double offset = this.targetOffset < 0 ? -0.5 : 0.0;
            if (this.PixelCentered)
            {
                x = Quantize(result.X);
                y = Quantize(result.Y);
            }
            else
            {
                if ((x = this.TargetXTransform.Normalize(Quantize(result.X))) < 0.0 ||
                    (y = this.TargetYTransform.Normalize(Quantize(result.Y))) < 0.0)
                {
                    return Vector3.Maximum;
                }
            }
            return new Vector3(x + offset, y + offset, 0.0);
        }
    }
    public sealed override DoubleVector4 ApplyFour(
        double x, double y, double z, double w)
    {
        DoubleVector4 result;
        // Follows the same steps as Apply, carrying the fourth value through
        // ProjectToCubeWithValue and keeping it in every returned result.
        if (sourceOffset > 0)
        {
            CubeDirection direction = CubemapMath.PointToCubeFace(x, y, z, SourceGrid.Extent);
            Vector3 corner = CubemapMath.FaceCoordToCube(direction.U + 0.5, direction.V + 0.5, direction.Face, SourceGrid.Extent);
            result = ProjectToCubeWithValue(corner.X, corner.Y, corner.Z, w);
        }
        else if (sourceOffset == 0 && sourceIsCube)
        {
            result = ProjectToCubeWithValue(x, y, z, w);
        }
        else
        {
            double offset = sourceOffset < 0 ? 0.5 : 0.0;
            if (PixelCentered)
            {
                x += offset;
                y += offset;
            }
            else
            {
                if ((x = SourceXTransform.Normalize(x + offset)) < 0.0 || (y = SourceYTransform.Normalize(y + offset)) < 0.0)
                {
                    return DoubleVector4.Maximum;
                }
            }
            result = ProjectToCubeWithValue(x, y, 0.0, w);
        }
        if (targetOffset > 0)
        {
            CubeDirection direction = CubemapMath.PointToCubeFace(result.X, result.Y, result.Z, TargetGrid.Extent);
            return Converter.ToVector4(CubemapMath.FaceCoordToCube(direction.U - 0.5, direction.V - 0.5, direction.Face, TargetGrid.Extent), result.W);
        }
        else if (this.targetOffset == 0 && this.targetIsCube)
        {
            return result;
        }
        else
        {
            double offset = this.targetOffset < 0 ? -0.5 : 0.0;
            if (this.PixelCentered)
            {
                x = Quantize(result.X);
                y = Quantize(result.Y);
            }
            else
            {
                if ((x = this.TargetXTransform.Normalize(Quantize(result.X))) < 0.0 ||
                    (y = this.TargetYTransform.Normalize(Quantize(result.Y))) < 0.0)
                {
                    return DoubleVector4.Maximum;
                }
            }
            return new DoubleVector4(x + offset, y + offset, 0.0, result.W);
        }
    }
    protected RasterProjectionBase(ITransformSource factory, RasterGridPosition source, RasterGridPosition target, bool reversed, bool pixelCentered) : base(source, target)
    {
        this.factory = factory;
        this.reversed = reversed;
        this.PixelCentered = pixelCentered;
        this.sourceIsCube = source.Shape == SwitchState.Cube;
        // Point grids get 0, and area grids get 1 for a cube or -1 for a rect.
        this.sourceOffset = source.Kind == Visibility.Point ? 0 : (this.sourceIsCube ? 1 : -1);
        // Every axis starts non-wrapping. These fields are not readonly, so a subclass may replace
        // them.
        this.SourceXTransform = WrapOrClamp.CreateNonWrapping(source.X);
        this.SourceYTransform = WrapOrClamp.CreateNonWrapping(source.Y);
        this.targetIsCube = target.Shape == SwitchState.Cube;
        this.targetOffset = target.Kind == Visibility.Point ? 0 : (this.targetIsCube ? 1 : -1);
        this.TargetXTransform = WrapOrClamp.CreateNonWrapping(target.X);
        this.TargetYTransform = WrapOrClamp.CreateNonWrapping(target.Y);
    }
    protected abstract Vector3 ProjectToCube(double x, double y, double z);
    protected virtual DoubleVector4 ProjectToCubeWithValue(
        double x, double y, double z, double w)
    {
        // Default: projects x, y and z, and appends w unchanged.
        return Converter.ToVector4(ProjectToCube(x, y, z), w);
    }
    private static double Quantize(double value)
    {
        // Rounds to the nearest 1/2^20: 0.1 becomes 104858/1048576, so values within half a step
        // of a grid line land exactly on it.
        return MathUtil.Floor(value * 1048576.0 + 0.5) / 1048576.0;
    }
}
