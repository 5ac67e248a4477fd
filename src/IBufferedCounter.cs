/// <summary>
/// A countable cache object that takes index arrays with a count, flushes, and reports a long
/// total.
/// </summary>
internal interface IBufferedCounter : ICountable2, Disposable, IDisposableResource, System.IDisposable, CacheObject, IVisitable
{
	[MemberTag]
	void WriteIndices(int[] indices, int count);

	[MemberTag]
	void Flush();

	long ReadTotal();

	/// <summary>Brackets one write pass (AcquireLock/ReleaseLock).</summary>
	void Enter() => AcquireLock();

	/// <summary>
	/// Call once after each Enter, since ICountable2 needs every AcquireLock matched by a
	/// ReleaseLock.
	/// </summary>
	void Exit() => ReleaseLock();
}
