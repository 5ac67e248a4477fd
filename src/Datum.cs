/// <summary>
/// Describes a geodetic datum as an ellipsoid plus a prime meridian, with WGS84 and Greenwich
/// substituted whenever either is null. Equals and ComputeHash both cover the ellipsoid, the
/// meridian and the base named-item state. Encode and Decode handle the same fields in the same
/// order: base state, ellipsoid, meridian. ToConfigValue passes null for components equal to those
/// defaults, and the constructor and DatumConfigurator.Deserialize restore the defaults, so a
/// default datum round-trips through configuration.
/// </summary>
[Singleton]
internal sealed class Datum : GeoObject
{
	public static readonly ReadContext DatumDescriptor = new ComponentFormatOf<Datum>("GeodeticDatum", 45);

	public static readonly Datum Wgs84 = new Datum(Ellipsoid.WGS84, Meridian.Greenwich, "World Geodetic System 1984");

	private Ellipsoid ellipsoid;

	private Meridian meridian;

	public static IBinder<Datum> Definition => DatumConfigurator.Factory.GetInstance();

	public override ConfigValue ToConfigValue()
	{
		Ellipsoid ellipsoidOrNull = ellipsoid;
		if (Ellipsoid.WGS84.Equals(ellipsoidOrNull))
		{
			ellipsoidOrNull = null;
		}
		Meridian meridianOrNull = meridian;
		if (Meridian.Greenwich.Equals(meridianOrNull))
		{
			meridianOrNull = null;
		}
		return DatumConfigurator.Factory.GetInstance().geoSchema.MakeValue().NewInstance()
			.SetConfigured("id", GeoObjectRef.FromObject(this))
			.SetString("name", Name)
			.SetConfigured("ellipsoid", ellipsoidOrNull)
			.SetConfigured("meridian", meridianOrNull)
			.Resolve(this);
	}

	public Ellipsoid Ellipsoid => ellipsoid;

	public Rect2d Extent => ellipsoid.AuthalicSphere;

	public Meridian Meridian => meridian;

	public Datum(Ellipsoid ellipsoidValue, Meridian meridianValue = null, string name = null)
		: base(DatumDescriptor, TokenKind.Datum, true, name)
	{
		Ellipsoid resolvedEllipsoid = ellipsoidValue;
		if (ellipsoidValue == null)
		{
			resolvedEllipsoid = Ellipsoid.WGS84;
		}
		Meridian resolvedMeridian = meridianValue;
		if (meridianValue == null)
		{
			resolvedMeridian = Meridian.Greenwich;
		}
		ellipsoid = resolvedEllipsoid;
		meridian = resolvedMeridian;
	}

	public override ISerializable Decode(int version, BinaryStream2 stream)
	{
		base.Decode(version, stream);
		ellipsoid = (Ellipsoid)stream.ReadObject();
		meridian = (Meridian)stream.ReadObject();
		return this;
	}

	public override bool Equals(INamedItem other)
	{
		if (other is Datum datum)
		{
			if (ellipsoid.Equals(datum.ellipsoid) && meridian.Equals(datum.meridian))
			{
				return base.Equals(other);
			}
			return false;
		}
		return false;
	}

	public override void Encode(int version, BinaryStream2 stream)
	{
		base.Encode(version, stream);
		stream.WriteObject(ellipsoid);
		stream.WriteObject(meridian);
	}

	/// <summary>
	/// Returns this when the datum has no name; otherwise returns a new datum with the same
	/// ellipsoid and meridian and no name.
	/// </summary>
	public Datum WithoutName()
	{
		if (Name == null)
		{
			return this;
		}
		return new Datum(ellipsoid, meridian);
	}

	protected override int ComputeHash(int hash)
	{
		hash = base.ComputeHash(hash);
		hash = HashCodeCombiner.CombineObject(ellipsoid, hash);
		hash = HashCodeCombiner.CombineObject(meridian, hash);
		return hash;
	}

	/// <summary>
	/// Leaves ellipsoid and meridian null, so Decode must run before Equals, ComputeHash or Extent,
	/// because they dereference those fields.
	/// </summary>
	[Constructor]
	public Datum()
		: base(DatumDescriptor, TokenKind.Datum, true)
	{
	}
}
