internal class RenderOptions
{
}
