/// <summary>
/// Abstract deferred member with an exported LookupResult Target; visiting it calls only
/// visitor.Visit.
/// </summary>
internal abstract class ReferenceBase : DeferredMember
{
	[Export]
	public abstract LookupResult Target { get; }

	public override void Accept(ICodeModelVisitor visitor, object data = null)
	{
		visitor.Visit(this, data);
	}

	protected ReferenceBase()
	{
	}
}
