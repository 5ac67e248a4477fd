
/// <summary>
/// A child node of a declaration that carries a type-reference dictionary, a constraint kind, a
/// label, a flag and a variance value, each as a reference slot exposed through GetChild indices 0
/// to 4. It reports its position in a parent's NamespaceNode2 list and whether any of its
/// content-bearing slots is set.
/// </summary>
internal sealed class NamespaceNode2 : DeferredMember
{
    public readonly ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.RequiredChildReference Dictionary;
    public readonly ReferenceNode.EnumReference<ConstraintKind> Kind;
    public readonly ReferenceNode.ClassReference<string>.SetClassReference Label;
    public readonly ReferenceNode.EquatableValueReference<bool> IsFlagged;
    public readonly ReferenceNode.EnumReference<Variance> Entries;

    public override int ChildCount
    {
        get { return 5; }
    }

    public int IndexInParent
    {
        // Yields -1 when there is no parent or when the node's container is not an ItemList of
        // NamespaceNode2; otherwise it returns the list's IndexOf result.
        get
        {
            var parent = Parent;
            if (parent == null)
            {
                return -1;
            }

            ItemList<NamespaceNode2> list;
            if ((list = Container as ItemList<NamespaceNode2>) == null)
            {
                return -1;
            }

            return list.IndexOf(this);
        }
    }

    public bool HasContent
    {
        // Label and Entries are not consulted, so a node with only a label still reports no
        // content.
        get { return Kind.StoredValue != 0 || IsFlagged.StoredValue || Dictionary.IsNotDefault; }
    }

    public DeclarationBase OwnerDeclaration
    {
        get { return Parent as DeclarationBase; }
    }

    public NamespaceNode2()
    {
        Dictionary = new ReferenceNode.ChildCollectionReference<LookupResult, DeclarationBase>.RequiredChildReference(this, new ReferenceSelector<LookupResult, DeclarationBase>(FilterQueries.EnumerateItems));
        Kind = new ReferenceNode.EnumReference<ConstraintKind>(this);
        Label = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
        IsFlagged = new ReferenceNode.EquatableValueReference<bool>(this);
        Entries = new ReferenceNode.EnumReference<Variance>(this);
        // With these stored defaults, a fresh node's HasContent rests only on Dictionary.
        Kind.StoredValue = default(ConstraintKind);
        IsFlagged.StoredValue = false;
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
                return Dictionary;
            case 1:
                return Kind;
            case 2:
                return Label;
            case 3:
                return IsFlagged;
            case 4:
                return Entries;
            default:
                return null;
        }
    }
}
