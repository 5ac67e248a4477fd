internal partial interface IRenderGroup
{
    /// <summary>The vertex buffer of the group (Vertices).</summary>
    VertexArray Buffer => Vertices;

    /// <summary>The usage of the group's vertex buffer.</summary>
    ValueKind Value => Vertices.Value;
}
