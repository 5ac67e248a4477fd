internal class RenderSurfaceManager
{
}
