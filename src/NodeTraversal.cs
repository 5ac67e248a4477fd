/// <summary>Walks the shapes of model nodes.</summary>
internal static class NodeTraversal
{
    /// <summary>Adds the triangles and edges of a collision shape to the builder; a null shape adds nothing.</summary>
    public static void Visit(ICollisionShape container, AdjacencyBuilder builder)
    {
        if (container != null)
        {
            container.BuildMesh(builder);
        }
    }
}
