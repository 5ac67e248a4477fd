/// <summary>
/// Mercator factory that supports only mixed cube/rect pairs: cube-to-rect builds an
/// EqualAreaProjection and rect-to-cube builds a SinusoidalProjection. ToConfig writes only the
/// type, with no fields.
/// </summary>
sealed class MercatorProjection : MapProjectionBase
{
    public override ConfigValue ToConfig()
    {
        return ProjectionSerializer.Instance.GetInstance().MercatorType.GetPrototype()
            .NewInstance()
            .Resolve(this);
    }
    protected override int ProjectionKind => 2;
    protected override ITransformPair CreateCubeToRect(RasterGridPosition source, RasterGridPosition target, bool pixelCentered) =>
        new EqualAreaProjection(this, source, target, pixelCentered);
    protected override ITransformPair CreateRectToCube(RasterGridPosition source, RasterGridPosition target, bool pixelCentered) =>
        new SinusoidalProjection(this, source, target, pixelCentered);
}
