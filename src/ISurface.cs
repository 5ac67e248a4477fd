/// <summary>
/// A lockable surface with a Size that visits surfaces under a match test; Render and
/// RenderReversed take the ByteBuffer and HeightmapRegion in opposite argument order.
/// </summary>
internal interface ISurface : IOptioned, ISerializable, System.IEquatable<ISurface>, IFactory
{
	int Size { get; }

	bool IsLocked { get; }

	void Visit(IMatchTest<ISurface> test);

	void Render(ByteBuffer buffer, HeightmapRegion region, VerticalRange range);

	void RenderReversed(HeightmapRegion region, ByteBuffer buffer, VerticalRange range);
}
