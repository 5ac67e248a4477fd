/// <summary>
/// Exposes a single count read on top of the disposable cache-object contracts.
/// </summary>
internal interface ICountable2 : Disposable, IDisposableResource, System.IDisposable, CacheObject
{
	int ReadCount();

	/// <summary>Begins a write pass; each call needs a matching ReleaseLock.</summary>
	void AcquireLock();

	void ReleaseLock();
}
