/// <summary>
/// A read-only image description: unit, magnitude, precision, bounds, flags, scale, render traits,
/// colour mapping, interval kind and count.
/// </summary>
internal interface IMeasurement : ErrorContext, ISourced, ILayerInfo, IFactory
{
	Visibility Unit { get; }

	double Magnitude { get; }

	int Precision { get; }

	ImageDefaults Bounds { get; }

	BufferOptions Flags { get; }

	double Scale { get; }

	RenderFlags2 Render { get; }

	ColorMapping Mode { get; }

	Interval Kind { get; }

	int Count { get; }
}
