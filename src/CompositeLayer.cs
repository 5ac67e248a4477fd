/*
 * Presentation layer that groups a fixed array of scene nodes and treats them as one. Its
 * transform is the product of the children's transforms in array order, and attaching or resetting
 * it is forwarded to every child. Append builds a new composite that includes the extra node and
 * leaves this one unchanged.
 */
#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal sealed class CompositeLayer : PresentationLayer
{
    #region CompositeLayer(ISceneNode2[])

    internal CompositeLayer(ISceneNode2[] nodes)
    {
        children = nodes;
        bool any = false;
        // Scanning stops at the first child that reports children. The loop body is empty because
        // the flag update sits in the increment clause.
        for (int i = 0; i < nodes.Length && !any; any |= nodes[i].HasChildren, i++)
            ;
        hasChildren = any;
    }

    #endregion
    #region Fields

    private readonly bool hasChildren;

    private readonly ISceneNode2[] children;

    #endregion
    #region Properties

    public override bool HasChildren
    {
        get
        {
            return hasChildren;
        }
    }

    protected override int ChildCount
    {
        get
        {
            return ConfigEnumerable<ISceneNode2>.Count(this.children);
        }
    }

    #endregion
    #region Methods

    protected override Affine3d ComputeTransform()
    {
        Affine3d transform;
        // Index 0 is read without a check, so at least one child is required. For example,
        // children A, B and C give A·B·C.
        transform = children[0].Transform;
        for (int i = 1; i < children.Length; i++)
            transform = transform.Multiply(children[i].Transform);
        return transform;
    }

    #endregion
    #region PresentationLayer Members

    public override ISceneNode2 Append(ISceneNode2 node)
    {
        int count = this.children.Length;
        return new CompositeLayer(ArrayUtil2<ISceneNode2>.Concat(this.children, node));
    }

    protected override void ApplyToChildren(IDataSource source)
    {
        foreach (ISceneNode2 child in children)
            child.Attach(source);
    }

    protected override void ResetChildren()
    {
        foreach (ISceneNode2 child in children)
            child.Detach();
    }

    #endregion
}


#endregion
