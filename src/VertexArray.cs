internal class VertexArray
{
}
