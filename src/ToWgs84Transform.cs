/// <summary>
/// A registered datum operation: the transform from one coordinate system to another (as given by
/// a WKT TOWGS84 clause), with its accuracy in metres and its area of use (degrees).
/// </summary>
internal sealed class ToWgs84Transform : GeoObject
{
    public static readonly ReadContext Descriptor = new ComponentFormatOf<ToWgs84Transform>("DatumOperation", 28);

    private CoordinateSystem sourceCrs;
    private CoordinateSystem targetCrs;
    private ICopyable transform;
    private double accuracy;
    private Point2 areaMax;
    private Point2 areaMin;

    public static IBinder<ToWgs84Transform> TypeInfo => ToWgs84TransformConfigurator.Factory.GetInstance();

    public CoordinateSystem SourceCrs => sourceCrs;

    public CoordinateSystem TargetCrs => targetCrs;

    public ICopyable Transform => transform;

    public double Accuracy => accuracy;

    public Point2 AreaMax => areaMax;

    public Point2 AreaMin => areaMin;

    public override ConfigValue ToConfigValue()
    {
        return ToWgs84TransformConfigurator.Factory.GetInstance().geoSchema.CreateValue().NewInstance()
            .SetConfigured("id", GeoObjectRef.FromObject((INamedItem)this)).SetString("name", Name)
            .SetConfigured("source", sourceCrs).SetConfigured("target", targetCrs).SetConfigured("transform", transform)
            .SetNumber("accuracy", accuracy).SetNumber("east", areaMax.X).SetNumber("north", areaMax.Y)
            .SetNumber("west", areaMin.X).SetNumber("south", areaMin.Y).Resolve(this);
    }

    public override bool Equals(INamedItem other)
    {
        ToWgs84Transform op = other as ToWgs84Transform;
        return op != null && base.Equals(other) && sourceCrs.Equals(op.sourceCrs) && targetCrs.Equals(op.targetCrs) && transform.Equals(op.transform);
    }

    protected override int ComputeHash(int hashCode)
    {
        return HashCodeCombiner.MixInt(transform.GetHashCode(), base.ComputeHash(hashCode));
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        sourceCrs = (CoordinateSystem)stream.ReadObject();
        targetCrs = (CoordinateSystem)stream.ReadObject();
        transform = (ICopyable)stream.ReadObject();
        accuracy = stream.ReadDouble();
        areaMax = Point2.Codec.Read(stream);
        areaMin = Point2.Codec.Read(stream);
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteObject(sourceCrs);
        stream.WriteObject(targetCrs);
        stream.WriteObject(transform);
        stream.WriteDouble(accuracy);
        Point2.Codec.Write(stream, areaMax);
        Point2.Codec.Write(stream, areaMin);
    }

    public ToWgs84Transform() : base(Descriptor, TokenKind.DatumOperation, false)
    {
    }

    public ToWgs84Transform(CoordinateSystem source, CoordinateSystem target, ICopyable transform, double accuracy, Point2 areaMax, Point2 areaMin, string name = null)
        : base(Descriptor, TokenKind.DatumOperation, false, name)
    {
        sourceCrs = source;
        targetCrs = target;
        this.transform = transform;
        this.accuracy = accuracy;
        this.areaMax = areaMax;
        this.areaMin = areaMin;
    }
}
