/// <summary>
/// Abstract painter with readonly Width and Height that draws and erases a HeightmapRegion on an
/// ILayerCanvas; ConnectionInfo holds one as its Handler.
/// </summary>
internal abstract class Painter
{
	public readonly int Width;
	public readonly int Height;

	public abstract void Draw(ILayerCanvas canvas, HeightmapRegion region, BufferOptions options);

	public abstract void Erase(ILayerCanvas canvas, HeightmapRegion region, BufferOptions options);
}
