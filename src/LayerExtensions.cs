/*
 * Extension that returns a node's translation, the offset part of its transform, under the name
 * Bounds.
 */
#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal static class LayerExtensions
{
    #region Methods

    public static Vector3 Bounds(this ISceneNode2 node)
    {
        return node.Transform.Offset;
    }

    #endregion
}


#endregion
