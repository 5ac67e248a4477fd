/// <summary>
/// Plate Carree factory set by a longitude and a top and bottom latitude. It passes these to the
/// conic projections it builds for mixed cube/rect pairs and writes them to config in ToConfig.
/// Same-shape pairs have no hook, so Compose rejects them.
/// </summary>
sealed class PlateCareeProjection : MapProjectionBase
{
    private readonly double latitudeBottom;
    private readonly double latitudeTop;
    private readonly double longitude;

    public override ConfigValue ToConfig()
    {
        return ProjectionSerializer.Instance.GetInstance().PlateCareeType.GetPrototype()
            .NewInstance()
            .SetNumber("longitude", longitude)
            .SetNumber("latitudeTop", latitudeTop)
            .SetNumber("latitudeBottom", latitudeBottom)
            .Resolve(this);
    }
    protected override int ProjectionKind => 2;
    protected override ITransformPair CreateCubeToRect(RasterGridPosition source, RasterGridPosition target, bool pixelCentered) =>
        new AlbersConicProjection(this, source, target, longitude, latitudeTop, latitudeBottom, pixelCentered);
    protected override ITransformPair CreateRectToCube(RasterGridPosition source, RasterGridPosition target, bool pixelCentered) =>
        new LambertConicProjection(this, source, target, longitude, latitudeTop, latitudeBottom, pixelCentered);
    /// <summary>
    /// Reached through MapProjectionBase.CreatePlateCaree, which supplies the defaults; the values
    /// are stored without checks.
    /// </summary>
    internal PlateCareeProjection(double longitude, double latitudeTop, double latitudeBottom)
    {
        this.latitudeBottom = latitudeBottom;
        this.latitudeTop = latitudeTop;
        this.longitude = longitude;
    }
}
