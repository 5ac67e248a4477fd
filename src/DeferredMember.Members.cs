internal abstract partial class DeferredMember : IDependencySource
{
    /// <summary>
    /// Visits the node at its most general levels; node types call this through base.Accept and
    /// then visit their own level.
    /// </summary>
    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        visitor.Visit((VisitableNode)this, state);
        visitor.Visit(this, state);
    }

    /// <summary>
    /// A number that tells the node types apart.
    /// </summary>
    public virtual int NodeKind => 0;

    public virtual int Kind => NodeKind;

    public virtual int KindCode => NodeKind;

    /// <summary>
    /// The place of the node among its kind when members are ordered; 0 unless a node type says
    /// otherwise.
    /// </summary>
    public virtual int Rank => 0;

    /// <summary>
    /// True for a node that is seen outside its module.
    /// </summary>
    public virtual bool IsExported => false;

    /// <summary>
    /// True for a secondary part of a partial declaration.
    /// </summary>
    public virtual bool IsPartial => false;

    /// <summary>
    /// True for a node that lives inside a partial declaration.
    /// </summary>
    public virtual bool IsContained => false;

    /// <summary>
    /// True for a node that code outside its owner can see.
    /// </summary>
    public virtual bool IsVisibleOutside => false;

    /// <summary>
    /// True for the nodes of the built-in System library.
    /// </summary>
    public virtual bool IsBuiltIn()
    {
        return false;
    }

    protected T0 FindAncestor<T0>() where T0 : class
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

    /// <summary>
    /// The nearest enclosing declaration; a top-level declaration owns itself (TypeSymbol2 reads
    /// its own kind through RequiredOwner).
    /// </summary>
    private DeclarationBase FindOwner()
    {
        return FindAncestor<DeclarationBase>() ?? this as DeclarationBase;
    }

    /// <summary>
    /// Reports what this node depends on beyond its children; nothing by default.
    /// </summary>
    public virtual void CollectDependencies(ChildCollector collector)
    {
    }

    /// <summary>
    /// Walks the nodes held in this node's slots.
    /// </summary>
    public virtual void CollectChildren(ChildCollector collector)
    {
        for (int i = 0; i < ChildCount; i++)
        {
            if (GetChild(i) is PersistableObject slot)
            {
                for (int k = 0; slot.GetChildAt(k) != null; k++)
                    collector.Collect(slot.GetChildAt(k));
            }
        }
    }

    /// <summary>
    /// Reports what the nodes in this node's slots refer to.
    /// </summary>
    public virtual void CollectReferences(ChildCollector collector)
    {
        for (int i = 0; i < ChildCount; i++)
        {
            if (GetChild(i) is PersistableObject slot)
            {
                for (int k = 0; slot.GetChildAt(k) != null; k++)
                    (slot.GetChildAt(k) as DeferredMember)?.CollectReferences(collector);
            }
        }
    }

    /// <summary>
    /// True when <paramref name="member"/> can be used from this node: it is public or internal,
    /// or it belongs to the declaration that this node is or belongs to.
    /// </summary>
    internal bool CanAccess(Symbol member)
    {
        if (member == null)
            return false;
        if (member.IsPublic || member.IsInternal)
            return true;
        DeclarationBase home = this as DeclarationBase ?? Owner;
        return home != null && ReferenceEquals(member.Owner, home);
    }

    /// <summary>
    /// Reports the exceptions that evaluating this node may throw beyond those of its children;
    /// none by default.
    /// </summary>
    public virtual void CollectExceptions(ChildCollector collector)
    {
    }

    /// <summary>The source range the member was converted from, as <see cref="Scope"/>.</summary>
    public Point Location => Scope;
}
