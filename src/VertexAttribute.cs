internal class VertexAttribute
{
}
