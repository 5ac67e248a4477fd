/*
 * Scene node that stands for no content. It has the identity transform and a count of zero, it
 * contains no point, and Clear does nothing.
 */
#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal sealed class EmptyLayer : Attachment, ISceneNode2, ConfigBase, IPathHolder
{
    #region Properties

    public bool IsEmpty
    {
        get
        {
            return false;
        }
    }

    public Affine3d Transform
    {
        get
        {
            return Affine3d.Identity;
        }
    }

    public int Count
    {
        get
        {
            return 0;
        }
    }

    #endregion
    #region ISceneNode2 Members

    public ISceneNode2 Combine(ISceneNode2 node)
    {
        // Returning the argument makes this node a neutral element when nodes are combined.
        return node;
    }

    public void Clear()
    {
    }

    public bool Contains(Vector3 point)
    {
        return false;
    }

    #endregion
}


#endregion
