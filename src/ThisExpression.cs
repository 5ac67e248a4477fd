/// <summary>
/// The "this" expression: the instance of the enclosing type.
/// </summary>
internal sealed class ThisExpression : CallableSymbol
{
    public override bool IsDefinite => false;

    public override LiteralKind Category => LiteralKind.Primary;

    public override int Arity => 0;

    /// <summary>The type of "this" is the enclosing type; object outside of any type.</summary>
    protected override LookupResult ComputeReturnType()
    {
        for (ContextBase node = Parent; node != null; node = node.Parent)
        {
            if (node is TypeSymbol2 type)
                return new TypeReference(type.FullName).PlacedAt(Container);
        }
        return TypeReference.ObjectType;
    }
}
