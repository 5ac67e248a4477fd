internal class IndexBuffer
{
}
