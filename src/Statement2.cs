/// <summary>Base of the statement-like nodes of the PSI code model (blocks, branches, named and list nodes).</summary>
internal abstract partial class Statement2 : DeferredMember, ContextBase
{
    /// <summary>True for a native code block (converted to an <see cref="IdentifiedNode"/>), which stands in for generated code.</summary>
    public bool IsOverride => this is IdentifiedNode;
}
