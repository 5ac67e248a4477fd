internal abstract partial class DeferredMember
{
    /// <summary>
    /// A number that tells the node types apart.
    /// </summary>
    public virtual int NodeKind => 0;

    public virtual int Kind => NodeKind;

    public virtual int KindCode => NodeKind;

    /// <summary>
    /// True for the nodes of the built-in System library.
    /// </summary>
    public virtual bool IsBuiltIn()
    {
        return false;
    }

    /// <summary>
    /// The parent node of this one.
    /// </summary>
    protected ContextBase aicu => Parent;

    /// <summary>
    /// The parent's slot that holds this node.
    /// </summary>
    protected Child aicq => Container;

    private T0 FindAncestor<T0>() where T0 : class
    {
        for (ContextBase node = Parent; node != null; node = node.Parent)
        {
            if (node is T0 found)
                return found;
        }
        return null;
    }

    private HeaderNode CreateHeader()
    {
        return this as HeaderNode ?? FindAncestor<HeaderNode>();
    }

    private CoreTypeRegistry CreateBody()
    {
        return this as CoreTypeRegistry ?? FindAncestor<CoreTypeRegistry>();
    }

    private DeclarationBase FindOwner()
    {
        return FindAncestor<DeclarationBase>();
    }
}
