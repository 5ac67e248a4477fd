internal static class BoundedReferenceExtensions
{
    /// <summary>
    /// Maps a position on the reference to a vector, then to geodetic, and returns only its
    /// altitude. The upper flag picks the upper or lower corner.
    /// </summary>
    [HotPath]
    public static double ElevationAt(this IBoundedReference reference, GeocentricTransform transform, double position, bool upper) =>
        transform.ToGeodetic(reference.GetVectorAt(position, true), upper ? Corner.Upper : Corner.Lower).Altitude;

    /// <summary>
    /// A given transform is returned as is; otherwise one is created from reference.Datum.
    /// </summary>
    public static GeocentricTransform CreateProjection(this IBoundedReference reference, GeocentricTransform transform = null)
    {
        if (transform != null)
            return transform;

        return GeocentricTransform.Create(reference.Datum);
    }
}
