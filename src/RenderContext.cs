internal class RenderContext
{
}
