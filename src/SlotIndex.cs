/// <summary>
/// Parameter slots numbered 0 through 8 with Invalid at -1; every named slot aliases one of those
/// nine numbers.
/// </summary>
internal enum SlotIndex
{
	Invalid = -1, Zero = 0, One = 1, Two = 2, Three = 3, Four = 4, Five = 5, Six = 6, Seven = 7, Eight = 8,
	// Projection parameter slots, in the order CoordinateOperation names them (Angle .. Scale).
	Angle = 0, Azimuth = 1, Easting = 2, Latitude = 3, Longitude = 4, Northing = 5, Parallel1 = 6, Parallel2 = 7, Scale = 8,
	/// <summary>
	/// Standard parameter names map onto the nine slots, e.g. FalseEasting is Easting, slot 2.
	/// </summary>
	RectifiedGridAngle = Angle, FalseEasting = Easting, FalseNorthing = Northing, LatitudeOfOrigin = Latitude,
	LongitudeOfOrigin = Longitude, CentralMeridian = Longitude, StandardParallel1 = Parallel1, StandardParallel2 = Parallel2,
	/// <summary>
	/// The north-pole names reuse Angle and Azimuth, slots 0 and 1.
	/// </summary>
	ScaleFactor = Scale, NORTH_POLE_GEODETIC_LONGITUDE = Angle, NORTH_POLE_GEODETIC_LATITUDE = Azimuth,
	FALSE_EASTING = Easting, FALSE_NORTHING = Northing, LATITUDE_OF_ORIGIN = Latitude, CENTRAL_MERIDIAN = Longitude,
	/// <summary>
	/// The upper-case names repeat the same mapping, e.g. SCALE_FACTOR is Scale, slot 8.
	/// </summary>
	STANDARD_PARALLEL_1 = Parallel1, STANDARD_PARALLEL_2 = Parallel2, SCALE_FACTOR = Scale
}
