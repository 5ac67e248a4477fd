/// <summary>
/// Token kinds from -1 to 9, then georeferencing kinds 10 through 20; INVALID shares -1 with
/// Invalid, and the remaining names alias these values.
/// </summary>
[EnumDescriptor]
internal enum TokenKind
{
	Invalid = -1, Empty = 0, Word = 1, Number = 2, Symbol = 3, Space = 4, Comment = 5, String = 6, Operator = 7, Keyword = 8, Punctuation = 9,
	// Kinds of georeferencing objects; GeoObject.ParseTag reads the tags of UNKNOWN .. ROUGH.
	INVALID = Invalid, UNKNOWN = 10, VOLUME = 11, ETERNAL = 12, MUTABLE = 13, DURABLE = 14, DUROUS = 15,
	/// <summary>
	/// Parameter, 20, comes after ROUGH and has no alias.
	/// </summary>
	COLLECTION = 16, TRANSIENT = 17, VOLATILE = 18, ROUGH = 19, Parameter = 20,
	/// <summary>
	/// Aliases can share a value, e.g. Ellipsoid and Object are both ETERNAL, 12.
	/// </summary>
	Unit = UNKNOWN, CoordinateSystem = VOLUME, Ellipsoid = ETERNAL, Object = ETERNAL, Meridian = MUTABLE,
	PrimeMeridian = MUTABLE, Datum = DURABLE, DatumOperation = DUROUS, CoordinateOperation = COLLECTION,
	Projection = COLLECTION, CoordinateOperationMethod = TRANSIENT, OperationMethod = TRANSIENT,
	VerticalDatum = VOLATILE, Raster = ROUGH
}
