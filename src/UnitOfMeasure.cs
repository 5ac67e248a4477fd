/// <summary>
/// Describes a unit of measure as a scale factor relative to the base unit of its type (metre,
/// radian or unity, each with factor 1). A unit type of length, angle or scale says which base unit
/// applies. ConvertFrom and ConvertTo rescale values between two units through those factors,
/// treating a null unit as the base unit. Decode swaps a decoded base unit for the shared static
/// instance when the two compare equal. Equals and the hash compare the type and base identity,
/// with a tolerance on the factor.
/// </summary>
[Singleton]
internal sealed class UnitOfMeasure : GeoObject {
    /// <summary>
    /// The size of this unit expressed in the base unit of its type. For example, foot is 0.3048
    /// metres.
    /// </summary>
    private double factor;
    private AnchorPoint unitType;
    public static IBinder<UnitOfMeasure> Descriptor {
        get {
            return UnitOfMeasureSerializer.Loader.GetInstance();
        }
    }
    public static IBinder<AnchorPoint> UnitTypeDescriptor {
        get {
            return unitTypeDescriptor.GetInstance();
        }
    }
    public override ConfigValue ToConfigValue() {
        return UnitOfMeasureSerializer.Loader.GetInstance().geoSchema.CreateValue().NewInstance().SetConfigured("id", (IFactory)GeoObjectRef.From((INamedItem)this)).SetString("name", Name).SetNumber("standard", this.Factor).SetChild("type", UnitTypeDescriptor.ToValue(this.UnitType)).Resolve(this);
    }
    public double Factor {
        get {
            return factor;
        }
    }
    public AnchorPoint UnitType {
        get {
            return unitType;
        }
    }
    /// <summary>
    /// The factor is not checked, so zero or negative values are accepted as given.
    /// </summary>
    public UnitOfMeasure(double factor, AnchorPoint unitType, string name = null) : base(TypeKey, TokenKind.Unit, false, name) {
        this.factor = factor;
        this.unitType = unitType;
    }
    /// <summary>
    /// Gives the default unit for a type (degree for angles); an unknown type is reported and
    /// returns null.
    /// </summary>
    [HotPath]
    public static UnitOfMeasure ForType(AnchorPoint unitType) {
        switch (unitType) {
        case AnchorPoint.Length:
            return Metre;
        case AnchorPoint.Angle:
            return Degree;
        case AnchorPoint.Scale:
            return Unity;
        default:
            TinmanException.ReportUnknownItem("UnitOfMeasure.Default", "UnitOfMeasureType", (int)unitType);
            return null;
        }
    }
    public override ISerializable Decode(int version, BinaryStream2 stream) {
        base.Decode(version, stream);
        factor = stream.ReadDouble();
        unitType = (AnchorPoint)stream.ReadInt32();
        // Only units with a factor of exactly 1 can match a standard unit; all others return the
        // decoded object.
        if (factor != 1d) {
            return this;
        }
        // ForType gives degree for angles, so the base unit radian is looked up here.
        UnitOfMeasure standard = unitType == AnchorPoint.Angle ? Radian : ForType(unitType);
        // When the decoded unit equals the standard one, the shared static instance is returned in
        // place of the decoded object.
        if (standard.Equals((INamedItem)this)) {
            return standard;
        }
        return this;
    }
    public override bool Equals(INamedItem other) {
        UnitOfMeasure unit;
        if ((unit = other as UnitOfMeasure) == null) {
            return false;
        }
        // The type and base identity must match before the factors are compared.
        if (unitType != unit.unitType || !base.Equals(other)) {
            return false;
        }
        // Angle factors must agree within an absolute 4e-16. Other types use MathUtil.AreClose.
        if (unitType == AnchorPoint.Angle) {
            return MathUtil.Abs(factor - unit.factor) <= 4e-16;
        }
        return MathUtil.AreClose(factor, unit.factor);
    }
    [HotPath]
    public double ConvertFrom(double value, UnitOfMeasure unit = null) {
        return (unit == null ? value : value * unit.factor) / factor;
    }
    public override void Encode(int version, BinaryStream2 stream) {
        base.Encode(version, stream);
        stream.WriteDouble(factor);
        stream.WriteInt32((int)unitType);
    }
    [HotPath]
    public double ConvertTo(double value, UnitOfMeasure unit = null) {
        return (unit == null ? value : value / unit.factor) * factor;
    }
    protected override int ComputeHash(int hash) {
        hash = base.ComputeHash(hash);
        // The factor is left out of the hash, so units that Equals treats as equal within the
        // factor tolerance still hash alike.
        hash = HashCodeCombiner.MixInt((int)unitType, hash);
        return hash;
    }
    [Constructor]
    public UnitOfMeasure() : base(TypeKey, TokenKind.Unit, false) {
    }
    /// <summary>
    /// The binder registers the three unit type names. It is built lazily, on first access through
    /// UnitTypeDescriptor.
    /// </summary>
    private static IBinder<AnchorPoint> CreateUnitTypeBinder() {
        IBuilder<AnchorPoint> builder = EnumFactory<AnchorPoint>.Create("Tinman.Georef.Unit.Type", (TinmanModule)TerrainCacheConfig.Instance, (Equality<AnchorPoint>)null, (ItemAction<AnchorPoint>)null, false);
        builder.AddItem("Length", AnchorPoint.Length, null);
        builder.AddItem("Angle", AnchorPoint.Angle, null);
        builder.AddItem("Scale", AnchorPoint.Scale, null);
        return builder.Finish(false, false);
    }
    /// <summary>
    /// TypeKey must stay above the unit instances below. Static initializers run in textual order,
    /// and each of those constructors passes TypeKey to the base.
    /// </summary>
    public static readonly ReadContext TypeKey = new ComponentFormatOf<UnitOfMeasure>("UnitOfMeasure", 56);
    private static readonly SingletonBase<IBinder<AnchorPoint>> unitTypeDescriptor = new FactorySingleton<IBinder<AnchorPoint>>(new FactoryMethod<IBinder<AnchorPoint>>(CreateUnitTypeBinder));
    /// <summary>
    /// Each factor below is the size of the named unit in its type's base unit.
    /// </summary>
    public static readonly UnitOfMeasure ArcMinute = new UnitOfMeasure(0.0002908882086657216, AnchorPoint.Angle, "arc-minute");
    public static readonly UnitOfMeasure ArcSecond = new UnitOfMeasure(4.84813681109536e-06, AnchorPoint.Angle, "arc-second");
    public static readonly UnitOfMeasure Degree = new UnitOfMeasure(0.017453292519943295, AnchorPoint.Angle, "degree");
    public static readonly UnitOfMeasure Foot = new UnitOfMeasure(0.3048, AnchorPoint.Length, "foot");
    public static readonly UnitOfMeasure Grad = new UnitOfMeasure(0.015707963267948967, AnchorPoint.Angle, "grad");
    public static readonly UnitOfMeasure Kilometre = new UnitOfMeasure(1000d, AnchorPoint.Length, "kilometre");
    public static readonly UnitOfMeasure Metre = new UnitOfMeasure(1d, AnchorPoint.Length, "metre");
    public static readonly UnitOfMeasure PartPerBillion = new UnitOfMeasure(1e-09, AnchorPoint.Scale, "parts per billion");
    public static readonly UnitOfMeasure PartPerMillion = new UnitOfMeasure(1e-06, AnchorPoint.Scale, "parts per million");
    public static readonly UnitOfMeasure Radian = new UnitOfMeasure(1d, AnchorPoint.Angle, "radian");
    public static readonly UnitOfMeasure Unity = new UnitOfMeasure(1d, AnchorPoint.Scale, "unity");
}
