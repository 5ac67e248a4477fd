/// <summary>
/// Parallel key, order and bounds arrays, at least 8192 entries and rounded up to a power of two.
/// </summary>
internal sealed class SortBuffer : ChannelBufferCache, IAllocator
{
	public readonly Size2[] Bounds;

	public readonly long[] Keys;

	public readonly int[] Order;

	public int Capacity => Bounds.Length;

	internal SortBuffer(int size)
	{
		size = MathUtil.Max(8192, size, MathUtil.NextPowerOfTwo(size));
		Bounds = new Size2[size];
		Keys = new long[size];
		Order = new int[size];
	}
}
