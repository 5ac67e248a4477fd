/// <summary>
/// A prime meridian, given by its longitude in a specific unit.
/// </summary>
[Singleton]
internal sealed class Meridian : GeoObject
{
    public static readonly ReadContext Definition = new ComponentFormatOf<Meridian>("PrimeMeridian", 48);

    /// <summary>
    /// Each of these is given in degrees except Paris, whose longitude is in grads.
    /// </summary>
    public static readonly Meridian Athens = new(23.7163375, UnitOfMeasure.Degree, "Athens");
    public static readonly Meridian Bern = new(7.439583333333333, UnitOfMeasure.Degree, "Bern");
    public static readonly Meridian Bogota = new(-74.08091666666667, UnitOfMeasure.Degree, "Bogota");
    public static readonly Meridian Brussels = new(4.367975, UnitOfMeasure.Degree, "Brussels");
    public static readonly Meridian Ferro = new(-17.666666666666668, UnitOfMeasure.Degree, "Ferro");
    public static readonly Meridian Greenwich = new(0d, UnitOfMeasure.Degree, "Greenwich");
    public static readonly Meridian Jakarta = new(106.80771944444444, UnitOfMeasure.Degree, "Jakarta");
    public static readonly Meridian Lisbon = new(-9.13190611111111, UnitOfMeasure.Degree, "Lisbon");
    public static readonly Meridian Madrid = new(-3.687375, UnitOfMeasure.Degree, "Madrid");
    public static readonly Meridian Oslo = new(10.722916666666666, UnitOfMeasure.Degree, "Oslo");
    public static readonly Meridian Paris = new(2.5969213, UnitOfMeasure.Grad, "Paris");
    public static readonly Meridian ParisRgs = new(2.3372083333333333, UnitOfMeasure.Degree, "Paris RGS");
    public static readonly Meridian Rome = new(12.452333333333334, UnitOfMeasure.Degree, "Rome");
    public static readonly Meridian Stockholm = new(18.05827777777778, UnitOfMeasure.Degree, "Stockholm");

    /// <summary>
    /// Set by the value constructor or by Decode; the parameterless constructor leaves them at 0
    /// and null until Decode runs.
    /// </summary>
    private double longitude;
    private UnitOfMeasure unit;


    public static IBinder<Meridian> Catalog => MeridianRepository.Instance.GetInstance();

    public override ConfigValue ToConfigValue()
    {
        // Builds a configuration record with id, name and longitude from the schema of the shared
        // repository.
        var config = MeridianRepository.Instance.GetInstance().geoSchema.CreateValue()
            .NewInstance()
            .SetConfigured("id", (IFactory)GeoObjectRef.FromItem((INamedItem)this))
            .SetString("name", Name)
            .SetNumber("longitude", longitude)
            .Resolve(this);

        // The unit is written only when it is not degrees, just as the constructor falls back to
        // degrees on a null unit.
        if (!unit.Equals((INamedItem)UnitOfMeasure.Degree))
            config.SetConfigured("unit", (IFactory)unit);

        return config;
    }

    /// <summary>
    /// Longitude of the meridian, measured in <see cref='AngleUnit'/>.
    /// </summary>
    public double Longitude => longitude;

    /// <summary>
    /// Unit in which the <see cref='Longitude'/> is specified
    /// </summary>
    public UnitOfMeasure AngleUnit => unit;

    public Meridian(double longitude, UnitOfMeasure unit = null, string name = null) : base(Definition, TokenKind.Meridian, false, name)
    {
        this.longitude = longitude;

        // A null unit falls back to degrees, so a meridian built this way always has a unit.
        if (unit == null)
            this.unit = UnitOfMeasure.Degree;
        else
            this.unit = unit;
    }

    /// <summary>
    /// Used for deserialization: fields stay unset until Decode fills them.
    /// </summary>
    [Constructor]
    public Meridian() : base(Definition, TokenKind.Meridian, false)
    {
    }


    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        // Reads the base fields first, then longitude and unit, in the order Encode writes them.
        base.Decode(version, stream);

        longitude = stream.ReadDouble();
        unit = (UnitOfMeasure)stream.ReadObject();

        return this;
    }

    /// <summary>
    /// Longitudes may differ slightly, but units and the base fields must be equal, so a longitude
    /// of 0 in degrees differs from 0 in grads.
    /// </summary>
    public override bool Equals(INamedItem other) => other is Meridian meridian && MathUtil.NearlyEqual(longitude, meridian.longitude) && unit.Equals((INamedItem)meridian.unit) && base.Equals(other);

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteDouble(longitude);
        stream.WriteObject(unit);
    }

    protected override int ComputeHash(int hash)
    {
        // Longitude stays out of the hash, so meridians that Equals finds nearly equal still hash
        // alike; only the base fields and the unit go in.
        hash = base.ComputeHash(hash);
        hash = HashCodeCombiner.CombineObject(unit, hash);

        return hash;
    }
}

internal sealed class MeridianRepository : GeoObjectConfigurator<Meridian>
{
    protected override Meridian Deserialize(ConfigValue config)
    {
        // Only records of this repository's own schema are built here; any other record goes to
        // the base configurator.
        if (ReferenceEquals(config.ValueType, this.geoSchema))
        {
            // An object already resolved for the record is returned before any new meridian is
            // built.
            if (ReadObject(config, null) is { } existing)
                return existing;

            var longitude = config.GetNumber("longitude");
            var unit = UnitOfMeasure.Descriptor.Read(config, "unit");
            var name = config.GetString("name", false);

            return new(longitude, unit, name);
        }

        return base.Deserialize(config);
    }

    [Constructor]
    public MeridianRepository()
    {
        // The schema adds a numeric longitude with a zero default and a unit field described by
        // the unit-of-measure descriptor.
        this.geoSchema = this.BuildSchema("Tinman.Georef.Meridian")
            .AddField("longitude", ConfigType.Number, ConfigValue.ZeroValue, null)
            .AddField("unit", (INamed)UnitOfMeasure.Descriptor, null, null)
            .Build();
    }

    /// <summary>
    /// Catalog and ToConfigValue both reach the repository through this singleton.
    /// </summary>
    internal static readonly SingletonBase<MeridianRepository> Instance = new DefaultSingleton<MeridianRepository>();
}
