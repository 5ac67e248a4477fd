/// <summary>The <see cref="IRenderGroup"/> view of a geometry buffer.</summary>
internal abstract partial class GeometryBuffer
{
    IndexBuffer IRenderGroup.Indices => normalBuffer;

    VertexArray IRenderGroup.Vertices => vertexBuffer;

    VertexArray IRenderGroup.Instances => indexBuffer;
}
