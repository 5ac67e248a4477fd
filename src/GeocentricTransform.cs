internal sealed partial class GeocentricTransform
{
	[Singleton]
	public static readonly GeocentricTransform WGS84 = Create(Datum.Wgs84);

	private readonly double semiMajorAxis;

	private readonly double semiMinorAxis;

	private readonly double eccentricitySquared;

	/// <summary>
	/// The grid and distance-field state below can change after construction through SetGrids,
	/// SetVerticalModel, Reset and CopyFrom, while the readonly ellipsoid values stay fixed.
	/// </summary>
	private ILayerCanvas secondaryGrid;

	private bool combineGrids;

	private VerticalRange secondaryRange;

	private IPointEvaluator secondaryEvaluator;

	private readonly double secondEccentricitySquared;

	private ILayerCanvas primaryGrid;

	private VerticalRange primaryRange;

	private IPointEvaluator primaryEvaluator;

	private readonly bool hasTransform;

	private readonly double oneMinusEccentricitySquared;

	private readonly Matrix42 transform;

	private readonly Matrix42 derivedTransform;

	private readonly Matrix42 secondDerivedTransform;

	private DistanceField distanceField;

	/// <summary>
	/// GeoReference multiplies this value by the radians-to-degrees factor before it builds the
	/// Meridian.
	/// </summary>
	private readonly double meridianLongitude;

	private readonly UnitOfMeasure unit;

	public CoordinateSystem GeoReference
	{
		get
		{
			// Builds new Meridian, Ellipsoid, Datum and CoordinateSystem objects on every access;
			// SetGrids reads this property once for each non-null grid.
			Meridian meridian = new Meridian(meridianLongitude * 57.29577951308232, null);
			Datum datum = new Datum(new Ellipsoid(semiMajorAxis, semiMinorAxis, 0.0, unit), meridian);
			return new CoordinateSystem(datum, null, null, UnitOfMeasure.Radian);
		}
	}

	public double SemiMajorAxis => semiMajorAxis;

	public UnitOfMeasure Unit => unit;

	private GeocentricTransform(double semiMajor, double semiMinor, double meridian, UnitOfMeasure unitOfMeasure, Matrix42 matrix)
	{
		UnitOfMeasure resolvedUnit = unitOfMeasure;
		if (resolvedUnit == null)
		{
			resolvedUnit = UnitOfMeasure.Metre;
		}
		unit = resolvedUnit;
		semiMajorAxis = semiMajor;
		semiMinorAxis = semiMinor;
		meridianLongitude = meridian;
		transform = matrix;
		secondaryRange = VerticalRange.Empty;
		primaryRange = VerticalRange.Empty;
		// e² = 2f − f² with f = (a − b) / a. For example, a = b gives f = 0, so e², the second
		// eccentricity squared and 1 − e² come out as 0, 0 and 1, which is the spherical case.
		double flattening = (semiMajorAxis - semiMinorAxis) / semiMajorAxis;
		eccentricitySquared = 2.0 * flattening - flattening * flattening;
		oneMinusEccentricitySquared = 1.0 - eccentricitySquared;
		secondEccentricitySquared = eccentricitySquared / (1.0 - eccentricitySquared);
		// hasTransform is false exactly when the matrix equals the identity. The inverse and its
		// transpose are computed once here.
		hasTransform = !matrix.Equals(Matrix42.Identity);
		derivedTransform = matrix.Inverted;
		secondDerivedTransform = derivedTransform.Transposed;
	}

	[Factory]
	public static GeocentricTransform Create(Datum datum)
	{
		return Create(datum.Ellipsoid, datum.Meridian);
	}

	[Factory]
	public static GeocentricTransform Create(Ellipsoid ellipsoid, Meridian meridian = null)
	{
		if (meridian == null)
		{
			// Without a meridian, the meridian longitude is 0.
			return Create(ellipsoid.SemiMajorAxisValue, ellipsoid.SemiMinorAxisValue, 0.0, ellipsoid.UnitValue);
		}
		return Create(ellipsoid.SemiMajorAxisValue, ellipsoid.SemiMinorAxisValue, meridian.AngleUnit.ConvertTo(meridian.Longitude, null), ellipsoid.UnitValue);
	}

	[Factory]
	public static GeocentricTransform Create(double semiMajor, double semiMinor = 0.0, double meridian = 0.0, UnitOfMeasure unitOfMeasure = null)
	{
		// A minor axis of 0 means a sphere: Create(6371000.0) gives a = b = 6371000 and zero
		// eccentricity, and a null unit becomes metres in the constructor.
		double minor = ((semiMinor == 0.0) ? semiMajor : semiMinor);
		return new GeocentricTransform(semiMajor, minor, meridian, unitOfMeasure, Matrix42.Identity);
	}

	[HotPath]
	public Vector3 ToGeocentric(Point2 point, double height = 0.0, Corner corner = Corner.None)
	{
		// Point2 is read with Y as latitude and X as longitude.
		return ToGeocentric(point.Y, point.X, height, corner);
	}

	[HotPath]
	public Vector3 ToGeocentric(LatLon position, double height = 0.0, Corner corner = Corner.None)
	{
		return ToGeocentric(position.LatitudeRadians, position.LongitudeRadians, height, corner);
	}

	[HotPath]
	public Vector3 ToGeocentric(double latitude, double longitude, double height, Corner corner)
	{
		if (corner != Corner.None)
		{
			// Any corner other than None adds the vertical shift at this position to the height
			// before conversion.
			height += GetVerticalShift(latitude, longitude, corner);
		}
		return ToGeocentric(latitude, longitude, height);
	}

	[HotPath]
	public Vector3 ToGeocentric(Vector3 position)
	{
		// Adds no vertical shift: Y is the latitude, X is the longitude and Z is used directly as
		// the height.
		return ToGeocentric(position.Y, position.X, position.Z);
	}

	[HotPath]
	public GeoPosition ToGeodetic(Vector3 position, Corner corner)
	{
		return ToGeodetic(position.X, position.Y, position.Z, corner);
	}

	[HotPath]
	public GeoPosition ToGeodetic(double x, double y, double z, Corner corner)
	{
		// With Corner.None, GetVerticalShift returns 0, so the height is the value
		// ToGeodeticVector computed.
		Vector3 geodetic = ToGeodeticVector(x, y, z);
		// Note the swapped components: the geodetic vector carries longitude in X and latitude
		// in Y, and the shift is subtracted to undo the one added on the way in.
		return new GeoPosition(LatLon.FromRadians(geodetic.Y, geodetic.X), geodetic.Z - GetVerticalShift(geodetic.Y, geodetic.X, corner), corner);
	}

	[HotPath]
	public Vector3 ToGeocentric(Point2 point)
	{
		return ToGeocentric(point.Y, point.X);
	}

	[HotPath]
	public Vector3 ToGeocentric(LatLon position)
	{
		return ToGeocentric(position.LatitudeRadians, position.LongitudeRadians);
	}

	[HotPath]
	public double GetVerticalShift(LatLon position, Corner corner)
	{
		return GetVerticalShift(position.LatitudeRadians, position.LongitudeRadians, corner);
	}

	[HotPath]
	public double GetVerticalShift(double latitude, double longitude, Corner corner)
	{
		if (corner == Corner.None)
		{
			return 0.0;
		}
		if (corner == Corner.Surface)
		{
			if (distanceField != null)
			{
				double result;
				// The negated distance to the geocentric point at zero height is the shift. When
				// IsNaN rejects the result, the shift is 0.
				if (!MathUtil.IsNaN(result = -distanceField.DistanceTo(ToGeocentric(latitude, longitude, 0.0))))
				{
					return result;
				}
				return 0.0;
			}
			// Without a distance field, a Surface request is handled exactly like Terrain.
			corner = Corner.Terrain;
		}
		double height = 0.0;
		// Geoid uses the primary grid alone. Terrain uses the secondary grid and also adds the
		// primary grid when combineGrids is set; for example, with both grids set and combineGrids
		// true, Terrain returns the sum of both mapped samples. Any other corner returns 0.
		if (corner == Corner.Geoid || (combineGrids && corner == Corner.Terrain))
		{
			if (primaryGrid != null)
			{
				Vector3 position = primaryEvaluator.SampleValue(latitude, longitude);
				Sample sample;
				try
				{
					sample = CellInfoFactory.SampleAt(primaryGrid, position);
				}
				catch (ArchiveIoException)
				{
					sample = Sample.Empty;
				}
				// A failed read becomes Sample.Empty, which still goes through ValueAt. The
				// elevation is truncated to long before it is mapped through the range.
				height += primaryRange.ValueAt((long)sample.Elevation);
			}
		}
		if (corner == Corner.Terrain && secondaryGrid != null)
		{
			Vector3 position2 = secondaryEvaluator.SampleValue(latitude, longitude);
			Sample sample2;
			try
			{
				sample2 = CellInfoFactory.SampleAt(secondaryGrid, position2);
			}
			catch (ArchiveIoException)
			{
				sample2 = Sample.Empty;
			}
			height += secondaryRange.ValueAt((long)sample2.Elevation);
		}
		return height;
	}

	/// <summary>
	/// For each non-null grid, rescales its range from the grid's vertical unit to this transform's
	/// unit and creates a sampling view in GeoReference. A null grid resets its range to Empty and
	/// its evaluator to null, and GetVerticalShift checks the grid before using the evaluator.
	/// </summary>
	public GeocentricTransform SetGrids(ILayerCanvas primary, ILayerCanvas secondary, bool combine)
	{
		primaryGrid = primary;
		secondaryGrid = secondary;
		combineGrids = combine;
		if (primary != null)
		{
			primaryRange = primary.Range.ScaleByUnits(ZoomLevelExtensions.GetVerticalUnit(primary), unit);
			primaryEvaluator = ZoomLevelExtensions.CreateView(primary, GeoReference, Rect2d.Unbounded, null);
		}
		else
		{
			primaryRange = VerticalRange.Empty;
			primaryEvaluator = null;
		}
		if (secondary != null)
		{
			secondaryRange = secondary.Range.ScaleByUnits(ZoomLevelExtensions.GetVerticalUnit(secondary), unit);
			secondaryEvaluator = ZoomLevelExtensions.CreateView(secondary, GeoReference, Rect2d.Unbounded, null);
		}
		else
		{
			secondaryRange = VerticalRange.Empty;
			secondaryEvaluator = null;
		}
		return this;
	}

	public GeocentricTransform SetVerticalModel(IDataSource source)
	{
		if (source == null)
		{
			distanceField = null;
			return this;
		}
		// The new field is stored before Attach runs, so it stays in place even when Attach throws
		// and the failure is only reported.
		distanceField = new DistanceField();
		try
		{
			distanceField.Attach(source);
		}
		catch (TinmanException ex)
		{
			TinmanException.ReportImpossible("Geocentric.Vertical", ex);
		}
		return this;
	}

	public GeocentricTransform Reset()
	{
		// Restores every vertical-shift field to its state after construction; the ellipsoid
		// values and the unit are left untouched.
		secondaryGrid = null;
		combineGrids = false;
		secondaryRange = VerticalRange.Empty;
		secondaryEvaluator = null;
		primaryGrid = null;
		primaryRange = VerticalRange.Empty;
		primaryEvaluator = null;
		distanceField = null;
		return this;
	}

	public GeocentricTransform CopyFrom(GeocentricTransform other)
	{
		try
		{
			// The grids are re-bound through SetGrids, so ranges and evaluators are rebuilt for
			// this transform's unit and GeoReference rather than copied. On a GeorefException,
			// null is returned and the distance model is not copied.
			SetGrids(other.primaryGrid, other.secondaryGrid, other.combineGrids);
		}
		catch (GeorefException ex)
		{
			TinmanException.ReportImpossible("Geocentric.VerticalCopy", ex);
			return null;
		}
		// The model is re-attached from the other field's Job, which gives this transform its own
		// DistanceField instance.
		SetVerticalModel((other.distanceField != null) ? other.distanceField.Job : null);
		return this;
	}
}
