/// <summary>
/// Keeps one color buffer per cache slot: Unbind allocates the array at a given capacity, Bind
/// fills a slot and Release clears it.
/// </summary>
sealed class BlockBuffer : DisposableBase, IResourceBinder, Disposable, IDisposableResource, System.IDisposable
{
	ColorBuffer[] buffers;
	public void Bind(int index, ColorBuffer buffer)
	{
		buffers[index] = buffer;
	}
	public void Release(int index)
	{
		buffers[index] = null;
	}
	public void Unbind(int capacity)
	{
		buffers = new ColorBuffer[capacity];
	}
	protected override void ReleaseResources()
	{
		buffers = null;
		base.ReleaseResources();
	}
	public BlockBuffer() : base(false)
	{
	}
}
