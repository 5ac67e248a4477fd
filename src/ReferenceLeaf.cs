/// <summary>
/// A definite, zero-arity callable whose single child is a nullable reference to a ReferenceBase.
/// Its return type is that ReferenceBase's Target, or an EmptyTypeReference when the reference is
/// default. It reports nothing when references are collected.
/// </summary>
internal sealed class ReferenceLeaf : CallableSymbol
{
	public readonly ReferenceNode.SingleReference<ReferenceBase>.NullableSingleReference target;

	public override int Kind => 1;

	public override bool IsDefinite => true;

	public override LiteralKind Category => LiteralKind.None;

	public override int Arity => 0;

	public ReferenceLeaf()
	{
		target = new ReferenceNode.SingleReference<ReferenceBase>.NullableSingleReference(this);
	}

	public override void Accept(ICodeModelVisitor visitor, object data = null)
	{
		base.Accept(visitor, data);
		visitor.Visit(this, data);
	}

	public override Child GetChild(int index)
	{
		if (index == 0)
		{
			return target;
		}
		return null;
	}

	public override void CollectReferences(ChildCollector collector)
	{
	}

	protected override LookupResult ComputeReturnType()
	{
		if (target.IsDefault)
		{
			return new EmptyTypeReference(this);
		}
		return target.Target.Target;
	}
}
