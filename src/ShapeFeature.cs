internal sealed partial class ShapeFeature:ILayoutInfo, IFactory
{
	private readonly int recordNumber;
	private readonly int partCount;
	private readonly CoordinateSystem spatialReference;
	private readonly ArrayReader attributes;
	private readonly IVectorShape shape;
	private readonly int startIndex;
	private readonly int endIndex;
	private readonly Alignment geometryType;
	private readonly StyleFlags2 dimensions;
	private readonly int shapeIndex;

	/// <summary>
	/// Each static accessor resolves ShapeInfoDescriptor.Instance.Get() on every call rather than
	/// storing the result.
	/// </summary>
	public static IBinder<ShapeFeature> FeatureCache {
		get
		{
			return ShapeInfoDescriptor.Instance.Get();
		}
	}

	public static IBinder<Alignment> GeometryTypeSet {
		get
		{
			return ShapeInfoDescriptor.Instance.Get().ShapeTypes;
		}
	}

	public static IBinder<StyleFlags2> DimensionSet {
		get
		{
			return ShapeInfoDescriptor.Instance.Get().ValueKinds;
		}
	}

	public ConfigValue ToConfig() {
		// The held shape is cast to IFactory for the "shape" entry; a shape that does not
		// implement IFactory makes this cast throw InvalidCastException.
		return ShapeInfoDescriptor.Instance.Get().ShapeInfo.GetConfig().NewInstance().SetConfigured("shape", (IFactory) shape).Resolve(this);
	}

	public int RecordNumber
	{
		get
		{
			return recordNumber;
		}
	}

	public int PartCount
	{
		get
		{
			return partCount;
		}
	}

	public CoordinateSystem SpatialReference
	{
		get
		{
			return spatialReference;
		}
	}

	public ArrayReader Attributes
	{
		get
		{
			return attributes;
		}
	}

	public int StartIndex
	{
		get
		{
			return startIndex;
		}
	}

	public int EndIndex
	{
		get
		{
			return endIndex;
		}
	}

	public Alignment GeometryType
	{
		get
		{
			return geometryType;
		}
	}

	public StyleFlags2 Dimensions
	{
		get
		{
			return dimensions;
		}
	}

	public int ShapeIndex
	{
		get
		{
			return shapeIndex;
		}
	}

	/// <summary>
	/// Reads every property of source once into readonly fields, so the getters return these stored
	/// values and do not query source again. The names differ between the two, for example Width
	/// becomes RecordNumber and Rank becomes ShapeIndex.
	/// </summary>
	public ShapeFeature(IVectorShape source) {
		shape = source;
		recordNumber = source.Width;
		partCount = source.Height;
		spatialReference = source.Anchor;
		attributes = source.Alignment;
		startIndex = source.Depth;
		endIndex = source.Layer;
		geometryType = source.Mode;
		dimensions = source.Style;
		shapeIndex = source.Rank;
	}
}
