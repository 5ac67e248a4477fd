/// <summary>
/// A named group of members of a type (a region in C#, a commented section in C++): the members in
/// declaration order and the group's name.
/// </summary>
internal sealed class AttributeSection : DeferredMember
{
    public readonly ItemList<Symbol>.ChildListSlot Members;
    public readonly ReferenceNode.ClassReference<string>.SetClassReference Name;

    public override int ChildCount => 2;

    /// <summary>The section's members, as the type walks them.</summary>
    public ItemList<Symbol>.ChildListSlot Attributes => Members;

    /// <summary>The section's name, as the C++ writer prints it in the section header.</summary>
    public ReferenceNode.ClassReference<string>.SetClassReference Title => Name;

    public AttributeSection()
    {
        Members = new ItemList<Symbol>.ChildListSlot(this);
        Name = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        return index switch
        {
            0 => Members,
            1 => Name,
            _ => null,
        };
    }
}
