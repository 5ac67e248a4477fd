/// <summary>
/// Rule 2 reports any IRootProvider node that is not IsResolved, using the node's string form;
/// resolved nodes and other kinds pass with None.
/// </summary>
internal sealed class UnresolvedReferenceRule : ModelRule
{
    internal UnresolvedReferenceRule()
        : base(2, StyleFlags.None)
    {
    }

    /// <inheritdoc />
    public override OptionFlags Validate(SymbolNode node, ErrorCollector errors)
    {
        if (node.IsResolved || !(node is IRootProvider))
        {
            return OptionFlags.None;
        }

        errors.Report(CreateError(node, "unresolved reference: " + node));
        return OptionFlags.Failed;
    }
}
