internal partial class IndexBuffer
{
}
