internal abstract partial class AdaptiveRasterizer<T> : IRouteQueue<T> where T : class, IBoundedLayout
{
    /* member declarations */
    protected readonly IVectorShape Field;
    /// <summary>
    /// Stored at construction and exposed through Owner; nothing in this class calls it.
    /// </summary>
    private readonly IRouteFactory<T> factory;
    /// <summary>
    /// When true, a block lying wholly inside the lower bound is flooded with NextFor(buffer).Min;
    /// when false such a block is not split further and goes straight to FillRegion or
    /// FillRegionMapped.
    /// </summary>
    private readonly bool fillInside;
    
    /* abstract declarations */
    public abstract bool HasLowerBound {get;}
    public abstract bool HasUpperBound {get;}
    /// <summary>
    /// Fills a whole width×height block with one value; Subdivide passes NextFor(buffer).Max for
    /// blocks beyond the upper bound and .Min for blocks inside the lower bound.
    /// </summary>
    protected abstract void FillCell(T buffer, 
                int x, int y, int width, int height, double value);
    /// <summary>
    /// Samples every pixel of an axis-aligned block; startX/startY is the shape-space position of
    /// the first sample and stepX/stepY the spacing between neighbouring samples.
    /// </summary>
    protected abstract void FillRegion(T buffer, 
                int x, int y, int width, int height, double startX, 
                double startY, double stepX, double stepY, double scale, bool supersample);
    /// <summary>
    /// Same as FillRegion for a block whose pixel (column, row) is carried into shape space by
    /// transform, which already holds the half-pixel offset when supersample is set.
    /// </summary>
    protected abstract void FillRegionMapped(T buffer, 
                int x, int y, int width, int height, Matrix3 transform, 
                double scale, bool supersample);
    /* getters and setters */
    public virtual INumber Transform{get{return null;}}
    public IRouteFactory<T> Owner{get{return factory;}}

    /* public methods */
    [Hook]public virtual Interval Next()
    {return Interval.Unbounded;}

    /// <summary>
    /// Default ignores the buffer; TryRoute and both Subdivide overloads read bounds through this
    /// method, so overriding it changes both the pruning limits and the flat fill values.
    /// </summary>
    [Hook]public virtual Interval NextFor(T buffer)
    {return Next();}

    public bool TryRoute(T buffer, Rect2d bounds = default(Rect2d), 
                double scale = 1d, Visibility visibility = Visibility.Area, Orientation orientation = Orientation.None, IVectorFactory mapping = null)
    {
        // Falls back to the shape's bounds when bounds is empty or, in Point mode, when a
        // zero-size side meets a buffer more than one sample across; && binds tighter than ||, so
        // it reads (Width == 0 && Top > 1) || (Height == 0 && buffer.Width > 1).
        Rect2d region = (visibility == Visibility.Point ? bounds.Width == 0d && buffer.Top > 1 || bounds.Height == 0d
                    && buffer.Width > 1 : bounds.IsEmpty) ? ShapeExtensions.GetBounds(Field, 0d) : bounds;
        // Both ends are divided by scale below so they compare with distances in shape units; the
        // fill methods multiply measured distances by scale to get back to ramp units.
        Interval range = NextFor(buffer);
        if (mapping == null) {
            // buffer.Top is passed as the block width and buffer.Width as its height; the last
            // argument is 1 for Area, putting samples at pixel centres, and 0 otherwise, putting
            // samples on the region's edges.
            return Subdivide(buffer, 0, 0, buffer.Top, buffer.Width, region.MinX, region.MinY, 
                        region.MaxX, region.MaxY, range.Min / scale, range.Max / scale, scale, 
                        visibility == Visibility.Area ? 1 : 0);
        }
        
        // The four region corners are mapped once here, so recursion only maps points on new split
        // lines.
        return Subdivide(mapping, buffer, 0, 0, buffer.Top, 
                    buffer.Width, region.MinX, region.MinY, region.MaxX, region.MaxY, range.Min / scale, 
                    range.Max / scale, scale, mapping.Create(region.MinX, 
                    region.MinY), mapping.Create(region.MaxX, region.MinY), 
                    mapping.Create(region.MinX, region.MaxY), 
                    mapping.Create(region.MaxX, region.MaxY), visibility == Visibility.Area 
                    ? 1 : 0);
    }

    /* constructors */
    protected  AdaptiveRasterizer(IRouteFactory<T> owner, IVectorShape shape, bool fillInside)
    {
        factory = owner;
        Field = shape;
        this.fillInside = fillInside;
    }

    /* private methods */
    private bool Subdivide(T buffer, int x, int y, int width, int height, double minX, 
                double minY, double maxX, double maxY, double lower, double upper, double scale, int centered)
    {
        // Splits the block in two until it can be pruned or is small; returns false only when the
        // whole block received the outside fill, so callers OR both halves to learn whether
        // anything was sampled.
        double spanX = maxX - minX;
        double spanY = maxY - minY;
        Point2 center = new Point2((minX + maxX) / 2d, (minY + maxY) / 2d);
        // Half the diagonal, so a circle of this radius around center covers every sample of the
        // block.
        double radius = MathUtil.Sqrt(spanX * spanX + spanY * spanY) / 2d;
        // The search limit is radius + upper because any larger distance already proves the block
        // is outside.
        double distance = ShapeExtensions.MeasureLength(Field, center, radius + upper);
        
        // By the triangle inequality every point of the block is then at least upper away, so one
        // outside fill replaces all per-pixel sampling.
        if (distance >= radius + upper) {
            FillCell(buffer, x, y, width, height, NextFor(buffer).Max);
            
            return false;
        }

        // Centered blocks divide the span into width cells; uncentered ones into width - 1 gaps so
        // the first and last samples land on minX and maxX. Example: span 10, width 5 gives step 2
        // centered and 2.5 uncentered; Max(1, …) keeps a one-pixel uncentered block from dividing
        // by zero.
        double stepX = spanX / MathUtil.Max(1, width - 1 + centered);
        double stepY = spanY / MathUtil.Max(1, height - 1 + centered);
        
        // The whole block lies within the lower bound; without fillInside the else-if below is
        // skipped, so the block is sampled directly.
        if (distance <= lower - radius) {
            if (fillInside) {
                FillCell(buffer, x, y, width, height, NextFor(buffer).Min);
                
                return true;
            }
        } else if (width * height >= 100) {
            int half;
            bool result;
            
            // Splits across the longer side; half rounds up, so width 15 gives halves of 8 and 7.
            if (width >= height) {
                half = width + 1 >> 1;
                // The first half ends at sample half - 1 (plus one cell when centered) and the
                // second starts at sample half, so both keep the parent's step and no pixel is
                // sampled twice.
                result = Subdivide(buffer, x, y, half, height, minX, minY, minX + 
                            (half - 1 + centered) * stepX, maxY, lower, upper, scale, centered);
                result |= Subdivide(buffer, x + half, y, width - half, height, minX + half * stepX, 
                            minY, maxX, maxY, lower, upper, scale, centered);
            } else {
                half = height + 1 >> 1;
                result = Subdivide(buffer, x, y, width, half, minX, minY, maxX, minY + 
                            (half - 1 + centered) * stepY, lower, upper, scale, centered);
                result |= Subdivide(buffer, x, y + half, width, height - half, minX, minY + half * stepY, 
                            maxX, maxY, lower, upper, scale, centered);
            }

            return result;
        }

        // Centered samples start half a step in, at the middle of the first pixel.
        FillRegion(buffer, x, y, width, height, minX + centered * 
                    stepX / 2d, minY + centered * stepY / 2d, stepX, stepY, scale, 
                    centered != 0);
        
        return true;
    }

    private bool Subdivide(IVectorFactory mapping, T buffer, int x, int y, int width, int height, 
                double minX, double minY, double maxX, double maxY, 
                double lower, double upper, double scale, Point2 p00, Point2 p10, 
                Point2 p01, Point2 p11, int centered)
    {
        // Works on the quad p00, p10, p01, p11 made by mapping the block's corners; a NaN corner
        // or a twisted quad cannot be bounded, so such a block is split down to small size and
        // then given the outside fill.
        bool valid = !p00.IsNaN
                    && !p10.IsNaN && !p01.IsNaN && !p11.IsNaN && 
                    !GeometryUtil.IsTwisted(p00, p10, p11, p01);
        bool split = true;
        int columns;
        int rows;
        Matrix3 transform;
        
        if (valid) {
            Point2 center;
            double radiusSquared, radius, distance;
            
            Point2 temp = p00.Add(p10);
            temp = temp.Add(p01);
            temp = temp.Add(p11);
            // Center is the corner average and radius the largest corner distance from it, so the
            // circle is built from the four corners only.
            center = temp.Divide(4d);
            
            temp = p00.Subtract(center);
            double d00 = temp.LengthSquared;
            temp = p10.Subtract(center);
            // d10 already holds max(d00, d10); radiusSquared then takes the maximum over all four
            // corners.
            double d10 = MathUtil.Max(d00, temp.LengthSquared);
            temp = p01.Subtract(center);
            double d01 = temp.LengthSquared;
            temp = p11.Subtract(center);
            radiusSquared = MathUtil.Max(d10, MathUtil.Max(d01, temp.LengthSquared));
            
            radius = MathUtil.Sqrt(radiusSquared);
            distance = ShapeExtensions.MeasureLength(Field, center, radius + upper);
            
            if (distance >= radius + upper) {
                FillCell(buffer, x, y, width, height, NextFor(buffer).Max);
                
                return false;
            }

            if (distance <= lower - radius) {
                if (fillInside) {
                    FillCell(buffer, x, y, width, height, NextFor(buffer).Min);
                    
                    return true;
                }
                
                // For an interior block that is not flood-filled, split only when the mapped
                // midpoint strays from the corner average by more than 1e-4 of the radius (1e-8
                // squared); a near-affine mapping is then sampled as one block.
                temp = mapping.Create((minX + maxX) / 2d
                            , (minY + maxY) / 2d);
                temp = temp.Subtract(center);
                split = temp.LengthSquared > 1e-08 * radiusSquared;
            }
        } 

        // Same cell counts as the axis-aligned steps; the pixel-to-unit matrix below reuses them.
        columns = MathUtil.Max(1, width - 1 + centered);
        rows = MathUtil.Max(1, height - 1 + centered);
        
        // Mapped blocks split until their longer side is under 4 pixels, far below the 100-pixel
        // limit of the axis-aligned path, so each corner-based matrix covers at most 3×3 pixels.
        if (split && MathUtil.Max(width, height) >= 4) {
            double stepX = (maxX - minX) / columns;
            double stepY = (maxY - minY) / rows;
            int half;
            double splitAt;
            Point2 first, second;
            bool result;
            
            if (width >= height) {
                half = width + 1 >> 1;
                splitAt = minX + (half - 1 + centered) * stepX;
                first = mapping.Create(splitAt, minY);
                second = mapping.Create(splitAt, maxY);
                result = Subdivide(mapping, buffer, x, y, half, height, minX, minY, splitAt, 
                            maxY, lower, upper, scale, p00, first, p01, second, 
                            centered);
                
                // Uncentered halves share no boundary (the second starts one step later), so its
                // corners are mapped again; centered halves reuse first and second.
                if (centered == 0) {
                    splitAt = minX + half * stepX;
                    first = mapping.Create(splitAt, minY);
                    second = mapping.Create(splitAt, maxY);
                }
                
                result |= Subdivide(mapping, buffer, x + half, y, width - half, height, splitAt, minY, 
                            maxX, maxY, lower, upper, scale, first, p10, second, 
                            p11, centered);
            } else {
                half = height + 1 >> 1;
                splitAt = minY + (half - 1 + centered) * stepY;
                first = mapping.Create(minX, splitAt);
                second = mapping.Create(maxX, splitAt);
                result = Subdivide(mapping, buffer, x, y, width, half, minX, minY, maxX, splitAt, lower, 
                            upper, scale, p00, p10, first, second, centered);
                if (centered == 0) {
                    splitAt = minY + half * stepY;
                    first = mapping.Create(minX, splitAt);
                    second = mapping.Create(maxX, splitAt);
                }
                
                result |= Subdivide(mapping, buffer, x, y + half, width, height - half, minX, splitAt, 
                            maxX, maxY, lower, upper, scale, first, second, p01, p11, centered);
            }

            return result;
        }

        // Invalid quads reach this only once too small to split; they get the outside value and
        // report nothing drawn.
        if (!valid) {
            FillCell(buffer, x, y, width, height, NextFor(buffer).Max);
            
            return false;
        }

        // The right-hand matrix turns (column, row) into unit coordinates, u = column / columns
        // plus 0.5 / width when centered. Example: width 3 centered gives u = 1/6, 1/2, 5/6;
        // uncentered gives 0, 1/2, 1.
        transform = Matrix3.FromCorners(p00, p10, p11, p01).Multiply(new Matrix3(1d / columns, 
                    0d, centered * 0.5 / width, 0d, 1d / rows, centered * 0.5 / height, 0d, 
                    0d, 1d));
        
        FillRegionMapped(buffer, x, y, width, 
                    height, transform, scale, centered != 0);
        
        return true;
    }

}
