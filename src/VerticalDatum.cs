/// <summary>
/// Represents a vertical datum that is identified only by its name. Serialization and equality are
/// left to GeoObject. Its configuration form comes from VerticalDatumSerializer's schema, and
/// ToConfigValue writes only the id and name.
/// </summary>
[Singleton]
internal sealed class VerticalDatum : GeoObject {
    public static IBinder<VerticalDatum> Descriptor {
        get {
            return VerticalDatumSerializer.Loader.GetInstance();
        }
    }
    /// <summary>
    /// Only id and name are written, since the datum stores no other fields.
    /// </summary>
    public override ConfigValue ToConfigValue() {
        return VerticalDatumSerializer.Loader.GetInstance().geoSchema.CreateValue().NewInstance().SetConfigured("id", (IFactory)GeoObjectRef.From((INamedItem)this)).SetString("name", Name).Resolve(this);
    }
    public VerticalDatum(string name) : base(TypeKey, TokenKind.VerticalDatum, true, name) {
    }
    [Constructor]
    public VerticalDatum() : base(TypeKey, TokenKind.VerticalDatum, true) {
    }
    public static readonly ReadContext TypeKey = new ComponentFormatOf<VerticalDatum>("VerticalDatum", 57);
}
