/*
 * Defines one CoordinateOperationMethod subclass per projection family. Each pairs its own
 * ComponentFormatOf descriptor with a display name, builds a transform from an ellipsoid and a
 * measurer in CreateTransform, and lists the slots it uses in CollectParameters through
 * AddIfAbsent. Most subclasses choose a sphere variant when IsSphere is true and an ellipsoidal
 * one otherwise; the cubemap, popular Mercator and TOAST methods do not split this way. Two
 * subclasses carry extra state, an int type and a hemisphere flag, which they add to Decode,
 * Encode, Equals and ComputeHash so that instances differing only there stay distinct.
 */
using System;
using System.Linq;

//
//	Specific transformations
//

/// <summary>
/// The method used to transform between geographic (lat/lon) and Albers Equal Area conic (easting/northing)
/// projection coordinates.
/// </summary>
internal sealed class AlbersMethod : CoordinateOperationMethod
{
	/// <summary>
	/// The descriptor under which Albers methods are read and written. Every subclass here has its
	/// own descriptor, with a distinct name and number.
	/// </summary>
	public static readonly ReadContext AlbersDescriptor
		= new ComponentFormatOf<AlbersMethod>( "CoordinateOperationMethod_Albers", 24 );

	[Constructor]
	public AlbersMethod()
		: base( AlbersDescriptor, "Albers" )
	{
	}

	/// <summary>
	/// Spherical ellipsoids get AlbersSphere and all others AlbersEqualArea. Both get the same
	/// ellipsoid and measurer, so the choice rests on IsSphere alone.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		if( ellipsoid.IsSphere )
			return new AlbersSphere( ellipsoid, measurer );
		else
			return new AlbersEqualArea( ellipsoid, measurer );
	}

	/// <summary>
	/// Lists six slots: origin latitude, central meridian, false easting, false northing and both
	/// standard parallels.
	/// </summary>
	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.LATITUDE_OF_ORIGIN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.STANDARD_PARALLEL_1, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.STANDARD_PARALLEL_2, param );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and Cassini conic (easting/northing)
/// projection coordinates.
/// </summary>
internal sealed class CassiniMethod : CoordinateOperationMethod
{
	public static readonly ReadContext CassiniDescriptor
		= new ComponentFormatOf<CassiniMethod>( "CoordinateOperationMethod_Cassini", 25 );

	[Constructor]
	public CassiniMethod()
		: base( CassiniDescriptor, "Cassini" )
	{
	}

	/// <summary>
	/// Same sphere-or-ellipsoid split as AlbersMethod, with CassiniSphere and CassiniProjection.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		if( ellipsoid.IsSphere )
			return new CassiniSphere( ellipsoid, measurer );
		else
			return new CassiniProjection( ellipsoid, measurer );
	}

	/// <summary>
	/// Lists only origin latitude, central meridian, false easting and false northing; there is no
	/// standard parallel or scale factor slot.
	/// </summary>
	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.LATITUDE_OF_ORIGIN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );
	}
}

/// <summary>
/// The method used to transform between (lon/lat) and cubemap cube/face coordinates.
/// </summary>
internal sealed class CubemapFaceMethod : CoordinateOperationMethod
{
	public static readonly ReadContext CubemapFaceDescriptor
		= new ComponentFormatOf<CubemapFaceMethod>( "CoordinateOperationMethod_CubemapFace", 26 );

	[Constructor]
	public CubemapFaceMethod()
		: base( CubemapFaceDescriptor, "Cubemap Face" )
	{
	}

	/// <summary>
	/// Builds a QuadTreeProjection for a single cube face, with no sphere split. The origin
	/// latitude and central meridian are read in radians, turned into a cube vector and then into a
	/// cube coordinate, and the ellipsoid's authalic radius sets the size.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		double radius = ellipsoid.AuthalicRadius;

		double lat = measurer.Measure( SlotIndex.LATITUDE_OF_ORIGIN, UnitOfMeasure.Radian );
		double lon = measurer.Measure( SlotIndex.CENTRAL_MERIDIAN, UnitOfMeasure.Radian );

		// The same 1 << 30 is passed to both CubemapMath calls. Only Face is kept from the
		// resulting cube coordinate, so the point merely chooses which face the projection covers.
		return new QuadTreeProjection( CubemapMath.IntVectorToCubeCoord(
		    CubemapMath.SphericalToCubeVector( lon, lat, 1 << 30 ), 1 << 30 ).Face,
		    radius );
	}

	/// <summary>
	/// These two slots, which fix the face, are listed with the central meridian first, the reverse
	/// of the order used by the other methods here.
	/// </summary>
	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.LATITUDE_OF_ORIGIN, param );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and equirectangular cylindrical
/// (easting/northing) projection coordinates.
/// </summary>
internal sealed class EquirectangularMethod : CoordinateOperationMethod
{
	public static readonly ReadContext EquirectangularDescriptor
		= new ComponentFormatOf<EquirectangularMethod>( "CoordinateOperationMethod_Equirectangular", 27 );

	[Constructor]
	public EquirectangularMethod()
		: base( EquirectangularDescriptor, "Equirectangular" )
	{
	}

	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		if( ellipsoid.IsSphere )
			return new EquirectangularSphere( ellipsoid, measurer );
		else
			return new TransverseMercator( ellipsoid, measurer );
	}

	/// <summary>
	/// Lists one standard parallel, with no origin latitude or scale factor slot.
	/// </summary>
	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.STANDARD_PARALLEL_1, param );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and Lambert Azimuthal Equal
/// Area (easting/northing) projection coordinates.
/// </summary>
internal sealed class LambertAzimuthalMethod : CoordinateOperationMethod
{
	public static readonly ReadContext LambertAzimuthalDescriptor = new ComponentFormatOf<LambertAzimuthalMethod>(
	    "CoordinateOperationMethod_LambertAzimuthal", 28 );

	[Constructor]
	public LambertAzimuthalMethod()
		: base( LambertAzimuthalDescriptor, "Lambert Azimuthal" )
	{
	}

	/// <summary>
	/// Uses LambertAzimuthalEqualAreaSphere when IsSphere is true and LambertAzimuthalEqualArea
	/// otherwise.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		if( ellipsoid.IsSphere )
			return new LambertAzimuthalEqualAreaSphere( ellipsoid, measurer );
		else
			return new LambertAzimuthalEqualArea( ellipsoid, measurer );
	}

	/// <summary>
	/// Lists four slots: origin latitude, central meridian, false easting and false northing.
	/// </summary>
	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.LATITUDE_OF_ORIGIN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and Lambert Conic Conforming
/// (easting/northing) projection coordinates.
/// </summary>
internal sealed class LambertConicMethod : CoordinateOperationMethod
{
	public static readonly ReadContext LambertConicDescriptor = new ComponentFormatOf<LambertConicMethod>(
	    "CoordinateOperationMethod_LambertConic", 29 );

	[Constructor]
	public LambertConicMethod()
		: base( LambertConicDescriptor, "Lambert Conic" )
	{
	}

	/// <summary>
	/// Uses LambertConformalConicSphere when IsSphere is true and LambertConformalConic otherwise.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		if( ellipsoid.IsSphere )
			return new LambertConformalConicSphere( ellipsoid, measurer );
		else
			return new LambertConformalConic( ellipsoid, measurer );
	}

	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.LATITUDE_OF_ORIGIN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );

		// If method.Supports is true for either standard parallel, both parallels are added and
		// the scale factor is not; otherwise only the scale factor is added. Example: an operation
		// holding just STANDARD_PARALLEL_1 also gets STANDARD_PARALLEL_2 and no SCALE_FACTOR.
		if( method.Supports( SlotIndex.STANDARD_PARALLEL_1 ) ||
		    method.Supports( SlotIndex.STANDARD_PARALLEL_2 ) )
		{
			AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.STANDARD_PARALLEL_1, param );
			AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.STANDARD_PARALLEL_2, param );
		}
		else
			AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.SCALE_FACTOR, param );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and Lambert Cylindrical Equal
/// Area (easting/northing) projection coordinates.
/// </summary>
internal sealed class LambertCylindricalMethod : CoordinateOperationMethod
{
	public static readonly ReadContext LambertCylindricalDescriptor = new ComponentFormatOf<LambertCylindricalMethod>(
	    "CoordinateOperationMethod_LambertCylindrical", 30 );

	[Constructor]
	public LambertCylindricalMethod()
		: base( LambertCylindricalDescriptor, "Lambert Cylindrical" )
	{
	}

	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		if( ellipsoid.IsSphere )
			return new LambertCylindricalSphere( ellipsoid, measurer );
		else
			return new LambertCylindrical( ellipsoid, measurer );
	}

	/// <summary>
	/// Same slot set as EquirectangularMethod: central meridian, false easting, false northing and
	/// one standard parallel.
	/// </summary>
	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.STANDARD_PARALLEL_1, param );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and Mercator
/// (easting/northing) projection coordinates.
/// </summary>
internal sealed class MercatorMethod : CoordinateOperationMethod
{
	public static readonly ReadContext MercatorDescriptor = new ComponentFormatOf<MercatorMethod>(
	    "CoordinateOperationMethod_Mercator", 31 );

	[Constructor]
	public MercatorMethod()
		: base( MercatorDescriptor, "Mercator" )
	{
	}

	/// <summary>
	/// Both variants get 0.0 as the third argument, where PopularMercatorMethod passes the
	/// semi-major axis.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		if( ellipsoid.IsSphere )
			return new MercatorSphere( ellipsoid, measurer, 0.0 );
		else
			return new Mercator( ellipsoid, measurer, 0.0 );
	}

	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );

		// Both STANDARD_PARALLEL_1 and SCALE_FACTOR are added only when the operation supports
		// neither. If it supports one of them, neither is added here, so an operation that has a
		// scale factor gets no standard parallel slot, and the reverse.
		if( !method.Supports( SlotIndex.STANDARD_PARALLEL_1 ) &&
		    !method.Supports( SlotIndex.SCALE_FACTOR ) )
		{
			AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.STANDARD_PARALLEL_1, param );
			AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.SCALE_FACTOR, param );
		}
	}

	/// <summary>
	/// Keeps x and negates y: (3, 5) becomes (3, -5).
	/// </summary>
	protected Point2 MapToOrigin( Point2 map )
	{
		return map.Scaled( 1.0, -1.0 );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and Oblique Mercator Projection
/// (easting/northing) projection coordinates.
/// </summary>
internal sealed class ObliqueMercatorMethod : CoordinateOperationMethod
{
	/// <summary>
	/// Zero names the method Oblique Mercator A and any other value B. The value is passed to both
	/// transforms, and Encode writes it as one signed byte, so a round trip keeps it only within
	/// -128..127.
	/// </summary>
	private int _type;

	public static readonly ReadContext ObliqueMercatorDescriptor = new ComponentFormatOf<ObliqueMercatorMethod>(
	    "CoordinateOperationMethod_ObliqueMercator", 32 );

	/// <summary>
	/// Leaves _type at 0, with no name, until Decode reads the value from the stream.
	/// </summary>
	[Constructor]
	public ObliqueMercatorMethod()
		: base( ObliqueMercatorDescriptor )
	{
	}

	internal ObliqueMercatorMethod( int type )
		: base( ObliqueMercatorDescriptor, type == 0 ? "Oblique Mercator A" : "Oblique Mercator B" )
	{
		this._type = type;
	}

	/// <summary>
	/// Both the sphere and the ellipsoid variant receive _type.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		if( ellipsoid.IsSphere )
			return new ObliqueMercatorSphere( ellipsoid, measurer, _type );
		else
			return new ObliqueMercator( ellipsoid, measurer, _type );
	}

	/// <summary>
	/// Fills three slots the operation does not yet support: central meridian 0.0 with no unit,
	/// north pole geodetic latitude 90 degrees, and scale factor 1.0 with no unit. Slots already
	/// supported keep their values.
	/// </summary>
	public override void ApplyDefaults( CoordinateOperation method )
	{
		if( !method.Supports( SlotIndex.CENTRAL_MERIDIAN ) )
			method.SetParameter( SlotIndex.CENTRAL_MERIDIAN, 0.0, null );

		if( !method.Supports( SlotIndex.NORTH_POLE_GEODETIC_LATITUDE ) )
			method.SetParameter( SlotIndex.NORTH_POLE_GEODETIC_LATITUDE, 90.0,
			    UnitOfMeasure.Degree );

		if( !method.Supports( SlotIndex.SCALE_FACTOR ) )
			method.SetParameter( SlotIndex.SCALE_FACTOR, 1.0, null );
	}

	/// <summary>
	/// Reads _type right after the base state, the same order Encode writes it. Changing one
	/// without the other misreads the stream.
	/// </summary>
	public override ISerializable Decode( int version, BinaryStream2 stream )
	{
		base.Decode( version, stream );
		this._type = stream.ReadSByte();
		return this;
	}

	/// <summary>
	/// Two methods with equal base state but different _type are unequal, matching the extra mix in
	/// ComputeHash.
	/// </summary>
	public override bool Equals( INamedItem other )
	{
		ObliqueMercatorMethod rhs = other as ObliqueMercatorMethod;
		if( rhs == null ) return false;
		return _type == rhs._type && base.Equals( other );
	}

	public override void Encode( int version, BinaryStream2 stream )
	{
		base.Encode( version, stream );
		stream.WriteSByte( (sbyte)_type );
	}

	protected override int ComputeHash( int hash )
	{
		hash = base.ComputeHash( hash );
		hash = HashCodeCombiner.MixInt( _type, hash );
		return hash;
	}

	/// <summary>
	/// Lists seven slots, including both north pole geodetic coordinates. ApplyDefaults sets a
	/// default for the latitude one but not for the longitude one.
	/// </summary>
	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.LATITUDE_OF_ORIGIN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.NORTH_POLE_GEODETIC_LATITUDE, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.NORTH_POLE_GEODETIC_LONGITUDE, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.SCALE_FACTOR, param );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and Oblique Stereographic
/// (easting/northing) projection coordinates.
/// </summary>
internal sealed class ObliqueStereographicMethod : CoordinateOperationMethod
{
	public static readonly ReadContext ObliqueStereographicDescriptor = new ComponentFormatOf<ObliqueStereographicMethod>(
	    "CoordinateOperationMethod_ObliqueStereographic", 33 );

	[Constructor]
	public ObliqueStereographicMethod()
		: base( ObliqueStereographicDescriptor, "Oblique Stereographic" )
	{
	}

	/// <summary>
	/// The origin latitude, read in degrees, picks the family: a value equal to 90 or -90 as judged
	/// by MathUtil.IsEqual gives a polar stereographic transform, and any other value an oblique
	/// one; each is then split by IsSphere. Example: 90.0 on an ellipsoid gives PolarStereographic,
	/// and 52.0 gives ObliqueStereographic.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		double lat = measurer.Measure( SlotIndex.LATITUDE_OF_ORIGIN, UnitOfMeasure.Degree );

		if( MathUtil.IsEqual( lat, 90.0 ) || MathUtil.IsEqual( lat, -90.0 ) )
		{
			if( ellipsoid.IsSphere )
				return new PolarStereographicSphere( ellipsoid, measurer );
			else
				return new PolarStereographic( ellipsoid, measurer );
		}
		else
		{
			if( ellipsoid.IsSphere )
				return new ObliqueStereographicSphere( ellipsoid, measurer );
			else
				return new ObliqueStereographic( ellipsoid, measurer );
		}
	}

	/// <summary>
	/// Includes the scale factor, unlike PolarStereographicMethod, which lists only four slots.
	/// </summary>
	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.LATITUDE_OF_ORIGIN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.SCALE_FACTOR, param );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and Universal Polar Stereographic
/// (easting/northing) projection coordinates.
/// </summary>
internal sealed class PolarStereographicMethod : CoordinateOperationMethod
{
	public static readonly ReadContext PolarStereographicDescriptor = new ComponentFormatOf<PolarStereographicMethod>(
	    "CoordinateOperationMethod_PolarStereographic", 34 );

	[Constructor]
	public PolarStereographicMethod()
		: base( PolarStereographicDescriptor, "Polar Stereographic" )
	{
	}

	/// <summary>
	/// Always builds a polar transform, whatever the origin latitude, split only by IsSphere.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		if( ellipsoid.IsSphere )
			return new PolarStereographicSphere( ellipsoid, measurer );
		else
			return new PolarStereographic( ellipsoid, measurer );
	}

	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.LATITUDE_OF_ORIGIN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and Popular Mercator
/// (easting/northing) projection coordinates. These coordinates are used by free on-line
/// mapping sources such as Google Maps, OpenStreetMap, etc.
/// </summary>
internal sealed class PopularMercatorMethod : CoordinateOperationMethod
{
	public static readonly ReadContext PopularMercatorDescriptor
		= new ComponentFormatOf<PopularMercatorMethod>( "CoordinateOperationMethod_PopularMercator", 35 );

	[Constructor]
	public PopularMercatorMethod()
		: base( PopularMercatorDescriptor, "Popular Mercator" )
	{
	}

	/// <summary>
	/// Always builds MercatorSphere, even on a non-spherical ellipsoid, and passes the semi-major
	/// axis as the third argument where MercatorMethod passes 0.0.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		return new MercatorSphere( ellipsoid, measurer, ellipsoid.SemiMajorAxisValue );
	}

	/// <summary>
	/// Lists only false easting, false northing and central meridian; there is no standard parallel
	/// or scale factor slot.
	/// </summary>
	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
	}

	/// <summary>
	/// Keeps x and negates y, as in MercatorMethod.
	/// </summary>
	protected Point2 MapToOrigin( Point2 map )
	{
		return map.Scaled( 1.0, -1.0 );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and Sinusoidal
/// (easting/northing) projection coordinates.
/// </summary>
internal sealed class SinusoidalMethod : CoordinateOperationMethod
{
	public static readonly ReadContext SinusoidalDescriptor
		= new ComponentFormatOf<SinusoidalMethod>( "CoordinateOperationMethod_Sinusoidal", 36 );

	[Constructor]
	public SinusoidalMethod()
		: base( SinusoidalDescriptor, "Sinusoidal" )
	{
	}

	/// <summary>
	/// Uses SinusoidalSphere when IsSphere is true and Sinusoidal otherwise.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		if( ellipsoid.IsSphere )
			return new SinusoidalSphere( ellipsoid, measurer );
		else
			return new Sinusoidal( ellipsoid, measurer );
	}

	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );
	}

	protected Point2 MapToOrigin( Point2 map )
	{
		return map.Scaled( 1.0, -1.0 );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and TOAST
/// (easting/northing) projection coordinates.
/// </summary>
internal sealed class ToastMethod : CoordinateOperationMethod
{
	public static readonly ReadContext ToastDescriptor
		= new ComponentFormatOf<ToastMethod>( "CoordinateOperationMethod_Toast", 130 );

	[Constructor]
	public ToastMethod()
		: base( ToastDescriptor, "TOAST" )
	{
	}

	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		// The SCALE_FACTOR slot is read with no unit. Its sign picks the axis, and its rounded
		// magnitude, capped at 8, becomes nb.
		double zone = measurer.Measure( SlotIndex.SCALE_FACTOR, null );

		int nb;
		// Negative values give axis 0; zero and positive values give 180.
		int axis = zone < 0.0 ? 0 : 180;
		// Example: zone -2.6 gives axis 0 and nb 3, hence ToastQuadtree(0, 3); zone 0.3 gives axis
		// 180 and nb 0, hence ToastProjection(180); zone 12 is capped to nb 8.
		nb = MathUtil.Min( 8, (int)MathUtil.Round( MathUtil.Abs( zone ) ) );

		if( nb == 0 ) return new ToastProjection( axis );
		else return new ToastQuadtree( axis, nb );
	}

	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		// The only slot, holding the zone value that CreateTransform reads.
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.SCALE_FACTOR, param );
	}
}

/// <summary>
/// The method used to transform between geographic (lat/lon) and Transverse Mercator
/// (easting/northing) projection coordinates.
/// </summary>
internal sealed class TransverseMercatorMethod : CoordinateOperationMethod
{
	/// <summary>
	/// Stored, compared, hashed and written, and passed to the transforms created here.
	/// </summary>
	private bool southern_hemisphere;

	public static readonly ReadContext TransverseMercatorDescriptor = new ComponentFormatOf<TransverseMercatorMethod>(
	    "CoordinateOperationMethod_TransverseMercator", 37 );

	/// <summary>
	/// Leaves southern_hemisphere false, with no name, until Decode reads the flag.
	/// </summary>
	[Constructor]
	public TransverseMercatorMethod()
		: base( TransverseMercatorDescriptor )
	{
	}

	/// <summary>
	/// The flag also picks the name, Transverse Mercator South when true.
	/// </summary>
	internal TransverseMercatorMethod( bool southern_hemisphere )
		: base( TransverseMercatorDescriptor, southern_hemisphere ? "Transverse Mercator South" : "Transverse Mercator" )
	{
		this.southern_hemisphere = southern_hemisphere;
	}

	/// <summary>
	/// Both transforms are built with the hemisphere flag as the third argument.
	/// </summary>
	public override IRangeValue CreateTransform( Ellipsoid ellipsoid, IMeasurer measurer )
	{
		if( ellipsoid.IsSphere )
			return new TransverseMercatorSphere( ellipsoid, measurer, southern_hemisphere );
		else
			return new TransverseMercatorProjection( ellipsoid, measurer, southern_hemisphere );
	}

	/// <summary>
	/// Reads the hemisphere flag right after the base state, in the same order Encode writes it.
	/// </summary>
	public override ISerializable Decode( int version, BinaryStream2 stream )
	{
		base.Decode( version, stream );
		this.southern_hemisphere = stream.ReadBoolean();
		return this;
	}

	public override bool Equals( INamedItem other )
	{
		TransverseMercatorMethod rhs = other as TransverseMercatorMethod;
		if( rhs == null ) return false;
		return southern_hemisphere == rhs.southern_hemisphere && base.Equals( other );
	}

	public override void Encode( int version, BinaryStream2 stream )
	{
		base.Encode( version, stream );
		stream.WriteBoolean( southern_hemisphere );
	}

	/// <summary>
	/// Mixes in 1 for southern and 0 otherwise, so the flag takes part in the hash as it does in
	/// Equals.
	/// </summary>
	protected override int ComputeHash( int hash )
	{
		hash = base.ComputeHash( hash );
		hash = HashCodeCombiner.MixInt( southern_hemisphere ? 1 : 0, hash );
		return hash;
	}

	/// <summary>
	/// Lists five slots, the same set as ObliqueStereographicMethod.
	/// </summary>
	protected override void CollectParameters( IMeasurer method, IMatchTest<SlotIndex> param )
	{
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.LATITUDE_OF_ORIGIN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.CENTRAL_MERIDIAN, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_EASTING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.FALSE_NORTHING, param );
		AddIfAbsentExtensions.AddIfAbsent( method, SlotIndex.SCALE_FACTOR, param );
	}
}
