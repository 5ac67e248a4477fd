/// <summary>The placements of the child nodes of a model node.</summary>
internal static class NodeTransforms
{
    /// <summary>The transform from the child's space into the node's.</summary>
    public static Affine3d GetChildTransform(IModelNode node, int index)
    {
        return node.GetChildTransform(index);
    }

    public static Affine3d GetLocal(IModelNode node, int index)
    {
        return GetChildTransform(node, index);
    }
}
