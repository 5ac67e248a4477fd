/// <summary>
/// Render target that draws a region into a cubemap rectangle.
/// </summary>
internal interface IRenderTarget2 : IFactory
{
	int Length { get; }

	[Synchronized]
	void Draw(CubemapRect rect, HeightmapRegion region);
}
