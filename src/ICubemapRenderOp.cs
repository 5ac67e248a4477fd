/// <summary>
/// Render target that draws a region into a cubemap rectangle.
/// </summary>
internal interface ICubemapRenderOp : IFactory
{
	int Length { get; }

	[Synchronized]
	void Draw(CubemapRect rect, HeightmapRegion region);
}
