/// <summary>
/// Unit value that can normalise itself, present itself as a measurement, compute a sample level or
/// convert to a drawing.
/// </summary>
internal interface IUnitValue : ISelfFactory<IUnitValue>, IFactory, System.IEquatable<IUnitValue>
{
	[Configure]
	IMutableMeasurement Normalize();

	[Configure]
	IMutableMeasurement Normalize(Axes axes);

	IMeasurement AsMeasurement();

	IMeasurement AsMeasurement(Axes axes);

	/// <summary>
	/// Defaults: Orientation.Auto, no pixel format, level 0, with clamping on.
	/// </summary>
	[Configure]
	SampleLevel Compute(Orientation orientation = Orientation.Auto, PixelFormat format = null, int level = 0, bool clamp = true);

	/// <summary>
	/// The applicable is marked Borrowed, and apply defaults to true.
	/// </summary>
	[Configure]
	Drawing Convert([Borrowed] IApplicable applicable, bool apply = true);

	/// <summary>The configuration that builds this image.</summary>
	ConfigValue ToConfigValue() => ToConfig();

	ConfigValue Describe() => ToConfig();

	/// <summary>Same as <see cref="Normalize()"/>: a reader of the image.</summary>
	IMutableMeasurement ToMutable() => Normalize();

	/// <summary>Same as <see cref="AsMeasurement()"/>.</summary>
	IMeasurement Measure() => AsMeasurement();

	/// <summary>The size, traits and georeference of the image read with the given axes.</summary>
	IMeasurement GetInfo(Axes axes) => AsMeasurement(axes);

	IMeasurement GetInfo() => AsMeasurement();

	/// <summary>Same as <see cref="Compute"/>: the image read into texels.</summary>
	SampleLevel ToLevel(Orientation orientation = Orientation.Auto, PixelFormat format = null, int level = 0, bool clamp = true) => Compute(orientation, format, level, clamp);
}
