/// <summary>Base of the statement-like nodes of the PSI code model (blocks, branches, named and list nodes).</summary>
internal abstract partial class Statement2 : DeferredMember, ContextBase
{
}
