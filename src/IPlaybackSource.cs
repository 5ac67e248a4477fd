internal partial interface IPlaybackSource : IDataSource, Disposable, IDisposableResource, System.IDisposable, ConfigBase
{
	bool IsPlaying { get; set; }

	double Duration { get; }

	int FrameCount { get; }

	[Synchronized]
	double Speed { get; set; }

	/// <summary>
	/// LineStyle's aliases read None, Stable and Complete as a refinement state.
	/// </summary>
	LineStyle Mode { get; }

	[Synchronized]
	IVector Options { get; set; }

	/// <summary>
	/// Priority is read-only here, unlike IApplicable's.
	/// </summary>
	[Synchronized]
	int Priority { get; }

	[Synchronized]
	int Repeat { get; set; }

	/// <summary>
	/// offset and skip default to 0.
	/// </summary>
	[Synchronized]
	void SetRange(int start, int end, int step, int count, int offset = 0, int skip = 0);

	[Synchronized]
	void Reset();
}
