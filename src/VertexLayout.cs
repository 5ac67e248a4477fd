internal class VertexLayout
{
}
