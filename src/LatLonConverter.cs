/// <summary>
/// Exposes latitude and longitude as separately editable properties and converts text through
/// LatLon.Parse, so unparseable text throws instead of giving a value.
/// </summary>
internal sealed class LatLonConverter : PropertyBuilderBase<LatLon>
{
    public LatLonConverter() : base(true)
    {
        this.AddProperty<double>("Latitude", s => s.Latitude, (s, v) => new(v, s.Longitude));
        this.AddProperty<double>("Longitude", s => s.Longitude, (s, v) => new(s.Latitude, v));
    }

    protected override LatLon ConvertFromString(string text) => LatLon.Parse(text);
}
