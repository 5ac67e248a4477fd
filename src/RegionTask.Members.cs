internal sealed partial class RegionTask
{
    /// <summary>
    /// Casts the model against every cell of the region and paints the result into the target.
    /// Without a source, each cell gets the model's outermost surface along the cell's up
    /// direction as an elevation above the sphere of radius w (cells the model misses stay
    /// uncovered). With a source, each cell gets the signed distance from the source's
    /// (blurred) surface to the nearest model surface along the up direction, as displacement.
    /// </summary>
    public void Work()
    {
        BufferOptions options = hasSource ? BufferOptions.Displacement : BufferOptions.Elevation | BufferOptions.Coverage;
        HeightmapRegion buffer = HeightmapRegion.Create(region.Width, region.Height, options);
        int cubeSize = geometry.Layer.Extent;
        VerticalRange targetRange = target.Range;
        Bounds3 sphere = model.Extent;
        // A ray started this far from the origin lies outside the model's bounding sphere.
        double reach = sphere.IsEmpty ? 0d : sphere.Center.Subtract(origin).Length + sphere.Radius + 1d;
        double span = range.Max - range.Min;
        for (int row = 0; row < region.Height; row++)
        {
            for (int column = 0; column < region.Width; column++)
            {
                Edge point = CubemapMath.FaceToCube(region.Left + column, region.Top + row, region.Face, cubeSize);
                Sample sample = Sample.Empty;
                Vector3 position, up, hit, normal;
                if (sphere.IsEmpty)
                {
                    // An empty model leaves every cell uncovered and undisplaced.
                }
                else if (!hasSource)
                {
                    geometry.Split(point.X, point.Y, point.Z, 0d, out position, out up);
                    Box ray = new Box(origin.Add(up.Multiply(reach)), up.Multiply(-1d));
                    if (model.RayCast(ray, out hit, out normal, 2d * reach))
                        sample = new Sample(targetRange.ToIndex(hit.Subtract(origin).Dot(up) - w));
                }
                else
                {
                    Sample height = source.GetAt(point.X, point.Y, point.Z);
                    double elevation = source.Range.ValueAt(height.Elevation);
                    geometry.Split(point.X, point.Y, point.Z, elevation, out position, out up);
                    Vector3 start = origin.Add(position);
                    // The nearer of the outward and inward hits gives the signed displacement.
                    double displacement = 0d;
                    double nearest = span;
                    if (model.RayCast(new Box(start, up), out hit, out normal, nearest))
                    {
                        nearest = hit.Subtract(start).Length;
                        displacement = nearest;
                    }
                    if (model.RayCast(new Box(start, up.Multiply(-1d)), out hit, out normal, nearest))
                    {
                        double distance = hit.Subtract(start).Length;
                        if (distance < nearest)
                            displacement = -distance;
                    }
                    sample = new Sample(0, 0L, 0L, 1073741823, targetRange.ToIndex(displacement));
                }
                buffer.SetCellAt(column, row, sample, options);
            }
        }
        target.Paint(region, buffer, true, options, 0, 0);
        buffer.Recycle();
    }
}
