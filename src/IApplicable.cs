/// <summary>
/// Applies itself to a borrowed IMutableMeasurement with optional progress reporting, and exposes
/// IsLocked and a settable Priority.
/// </summary>
internal interface IApplicable : Disposable, IDisposableResource, System.IDisposable, IFactory
{
	bool IsLocked { get; }

	int Priority { get; set; }

	void Apply([Borrowed] IMutableMeasurement measurement, IProgress progress = null);
}
