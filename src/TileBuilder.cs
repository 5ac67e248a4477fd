/// <summary>
/// Builds one TransformTable per item, filling one ViewTransform entry per face. Cube sources fill
/// every face from PositiveX to NegativeZ, each with that face's coordinate system. Rect sources
/// fill only the NegativeZ slot, using the source's own coordinate system. An item whose shape is
/// per-face skips any face where WithMode returns null.
/// </summary>
sealed class TileBuilder<T> where T : IColumnItem
{
    [Factory]
    public static TransformTable[] BuildTiles(ISourced layer, T[] items)
    {
        bool isCube = layer.Source.Dimension == SwitchState.Cube;
        TransformTable[] tables = new TransformTable[items.Length];
        // The loop walks the Orientation values from PositiveX to NegativeZ; a rect source skips
        // every face except NegativeZ.
        for (Orientation face = Orientation.PositiveX; face <= Orientation.NegativeZ; face++)
        {
            CoordinateSystem system;
            Raster source = layer.Source;
            if (isCube)
            {
                system = source.CoordSystem.WithProjection(face);
            }
            else if (face == Orientation.NegativeZ)
            {
                system = source.CoordSystem;
            }
            else
            {
                continue;
            }
            for (int i = 0; i < items.Length; i++)
            {
                IVectorShape shape = items[i].Shape4;
                if (shape.Mode == Alignment.PerFace)
                {
                    shape = items[i].Shape4.WithMode(face);
                    if (shape == null)
                    {
                        continue;
                    }
                }
                Point2 scale, origin;
                CoordinateTransformation operation;
                IOrigin viewport;
                double range;

                if (isCube)
                {
                    Rect2d bounds = source.Bounds;
                    // One unit of the 2^30 cube grid spans bounds width / 2^30, so a width of 2^30
                    // gives a step of 1.
                    double step = bounds.Width / 1073741824.0;
                    scale = new Point2(step, step);
                    origin = bounds.BottomLeft;
                    viewport = default;
                    range = 0;
                }
                else
                {
                    // Without usable bounds, the scale is 1, the origin is zero, the transform is
                    // kept as the viewport, and the range is taken from the distortion at the
                    // layer's centre cell.
                    if (!ViewportExtensions.TryGetBounds(source.Transform, false, true, out scale, out origin))
                    {
                        scale = new Point2(1.0, 1.0);
                        origin = Point2.Zero;

                        viewport = source.Transform;
                        range = layer.Source.ToExtent().CalculateDistortion(
                            new Point2(layer.Layer.X / 2.0, layer.Layer.Y / 2.0),
                            layer.Source.CoordSystem.PrimaryUnit).Z;
                    }
                    else
                    {
                        viewport = default;
                        range = 0.0;
                    }
                    // Rescales the per-cell scale to the 2^30 grid: Extent 1024 multiplies it by
                    // 2^-20.
                    scale = scale.Scale(layer.Layer.Extent / 1073741824.0);
                }
                operation = CoordinateTransformation.Create(system, shape.Anchor);
                // A table is created only when a first entry is written, so an item skipped on
                // every face stays null.
                if (tables[i] == null)
                {
                    tables[i] = new TransformTable();
                }
                // Uses the range when it is non-zero, otherwise the mean of |scale.X| and
                // |scale.Y|; a scale of (2, -4) gives 3.
                tables[i].entries[(int)face] = new ViewTransform(scale, origin, viewport, operation,
                    range == 0 ? (MathUtil.Abs(scale.X) + MathUtil.Abs(scale.Y)) / 2.0 : range);
            }
        }
        return tables;
    }
}
