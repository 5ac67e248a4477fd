/// <summary>
/// A statement pairing a callable reference, First, with a nullable parameter-declaration
/// reference, Second, exposed as children 0 and 1. Only First is handed to the collector when
/// references are gathered, so Second adds nothing there.
/// </summary>
internal sealed class PairNode3 : Statement2
{
	public readonly ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference First;

	public readonly ReferenceNode.SingleReference<ParameterDeclaration>.NullableSingleReference Second;

	public override int Kind => 2;

	public PairNode3()
	{
		Second = new ReferenceNode.SingleReference<ParameterDeclaration>.NullableSingleReference(this);
		First = new ReferenceNode.SingleReference<CallableSymbol>.NonCreatingSingleReference(this);
	}

	public override void Accept(ICodeModelVisitor visitor, object data = null)
	{
		base.Accept(visitor, data);
		visitor.Visit(this, data);
	}

	public override Child GetChild(int index)
	{
		switch (index)
		{
			case 0:
				return First;
			case 1:
				return Second;
			default:
				return null;
		}
	}

	public override void CollectReferences(ChildCollector collector)
	{
		collector.Add<CallableSymbol>(First);
	}
}
