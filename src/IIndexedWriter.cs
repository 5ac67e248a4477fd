/// <summary>
/// IBufferedCounter's index writing and Enter/Exit bracketing, without its Flush, ReadTotal or
/// IVisitable.
/// </summary>
internal interface IIndexedWriter : ICountable2, Disposable, IDisposableResource, System.IDisposable, CacheObject
{
	[MemberTag]
	void WriteIndices(int[] indices, int count);

	/// <summary>Brackets one write pass (AcquireLock/ReleaseLock).</summary>
	void Enter() => AcquireLock();

	void Exit() => ReleaseLock();
}
