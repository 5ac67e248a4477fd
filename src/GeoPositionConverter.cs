/// <summary>
/// Exposes a GeoPosition's coordinates, height and vertical reference as editable properties, each
/// setter building a new value that keeps the other two fields.
/// </summary>
internal sealed class GeoPositionConverter : PropertyBuilderBase<GeoPosition>
{
    public GeoPositionConverter() : base(false)
    {
        this.AddProperty<LatLon>("Coordinates", s => s.Coordinates, (s, v) => new(v, s.Height, s.Vertical));
        this.AddProperty<double>("Height",    s => s.Height, (s, v) => new(s.Coordinates, v, s.Vertical));
        this.AddProperty<Corner>("Vertical",     s => s.Vertical, (s, v) => new(s.Coordinates, s.Height, v));
    }
}
