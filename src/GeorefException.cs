/// <summary>
/// Builds georeference errors with fixed message forms: a general bad-georef message with optional
/// detail, a missing required parameter named from its slot, or a geo object reference that was not
/// found. The private constructor means instances are created only through these Create factories.
/// </summary>
internal sealed class GeorefException : TinmanException
{
	[Factory]
	public static GeorefException Create(string source, string message = null)
	{
		if (message == null)
		{
			return new GeorefException(source, "Bad georef");
		}
		return new GeorefException(source, TextBuilder.Concat("Bad georef: ", message));
	}

	[Factory]
	public static GeorefException Create(string source, SlotIndex slot)
	{
		return new GeorefException(source, TextBuilder.CreateParser("Required parameter is missing: #").njh(CoordinateOperation.GetParameterName(slot), null));
	}

	[Factory]
	public static GeorefException Create(string source, GeoObjectRef reference)
	{
		return new GeorefException(source, TextBuilder.CreateParser("Geo object not found: #").njh(reference));
	}

	private GeorefException(string source, string message)
		: base(source, message)
	{
	}
}
