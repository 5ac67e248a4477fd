internal struct VertexElement
{
}
