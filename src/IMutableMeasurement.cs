/// <summary>
/// An acquirable, disposable measurement that resolves to a ColorBuffer, measures an Interval,
/// finds an AudioChunk's index, and resets or resizes.
/// </summary>
internal interface IMutableMeasurement : ISelfFactory<IMutableMeasurement>, IMeasurement, ErrorContext, ISourced, ILayerInfo, IFactory, IDescribable, IAcquirable<IMutableMeasurement>, Disposable, IDisposableResource, System.IDisposable
{
	bool IsValid { get; }

	int Rank { get; }

	[Releases]
	ColorBuffer Resolve();

	int IndexOf(AudioChunk chunk);

	void Reset();

	[Releases]
	Interval Measure();

	void Resize(int size);

	/// <summary>The file the image comes from.</summary>
	FilePath Name => ajng;

	/// <summary>
	/// Returns the same ajng value as Name.
	/// </summary>
	FilePath SourcePath => ajng;

	/// <summary>Another hold on this image.</summary>
	IMutableMeasurement Materialize();

	/// <summary>
	/// Forwards to CreateBlank and, like Resolve and Measure, is marked Releases.
	/// </summary>
	[Releases]
	IMutableMeasurement Prepare() => CreateBlank();
}
