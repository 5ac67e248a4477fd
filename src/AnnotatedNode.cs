/// <summary>
/// Type node that reports itself as an extension when it carries the extension annotation and
/// otherwise keeps the base kind. It exposes seven child slots by index 0 to 6.
/// </summary>
internal sealed class AnnotatedNode : TypeSymbol2
{
    public override SymbolKind TypeKind => this.HasAnnotation(WellKnownNames.ExtensionName) ? SymbolKind.Extension : base.TypeKind;
    public override int NodeKind => 7;
    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        return index switch
        {
            0 => Attributes,
            1 => BaseTypes,
            2 => ImplementsList,
            3 => Modifiers,
            4 => Name,
            5 => AttributeLists,
            6 => ChildNodes,
            _ => null,
        };
    }

    protected override Child FilterChild(Child child, ref int index)
    {
        // With the extension annotation, a request at index 2 is renumbered to 1; the child itself
        // is returned unchanged.
        if (index == 2 && this.HasAnnotation(WellKnownNames.ExtensionName))
        {
            index = 1;
        }

        return child;
    }
}
