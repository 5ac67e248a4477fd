/// <summary>Base of the statement-like nodes of the PSI code model (blocks, branches, named and list nodes).</summary>
internal abstract partial class Statement2 : DeferredMember, ContextBase
{
    /// <summary>True for a native code block (converted to an <see cref="IdentifiedNode"/>), which stands in for generated code.</summary>
    public bool IsOverride => this is IdentifiedNode;

    /// <summary>
    /// True for an assignment to a field (a statement whose expression assigns an
    /// <see cref="OwnerScope"/>), as the field initializers that open a constructor body.
    /// </summary>
    public bool IsInitializer => this is ReferenceNode2 statement && statement.TargetRef.Value is MaxSizeExpression assignment && assignment.Rank.Value?.Owner2 is OwnerScope;
}
