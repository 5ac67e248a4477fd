/// <summary>The result types of the expression nodes of the PSI model.</summary>
internal sealed partial class ForwardingSymbol
{
    /// <summary>A type test ("x is T") gives a bool.</summary>
    protected override LookupResult ComputeReturnType() => Defaults.Bool;
}

internal sealed partial class BinaryExpression2
{
    /// <summary>Comparisons and the logical operators give a bool; the others the left operand's type.</summary>
    protected override LookupResult ComputeReturnType()
    {
        switch (Operator.StoredValue)
        {
            case BinaryOperator.LessThan:
            case BinaryOperator.LessThanOrEqual:
            case BinaryOperator.GreaterThan:
            case BinaryOperator.GreaterThanOrEqual:
            case BinaryOperator.Equal:
            case BinaryOperator.NotEqual:
            case BinaryOperator.LogicalAnd:
            case BinaryOperator.LogicalOr:
                return Defaults.Bool;
            default:
                return Left.IsNotDefault ? Left.Target.ReturnType : null;
        }
    }
}

internal sealed partial class LazyEvaluatedExpression
{
    /// <summary>"base" has the type of the first base type of the enclosing type; object when it names none.</summary>
    protected override LookupResult ComputeReturnType()
    {
        for (ContextBase node = Parent; node != null; node = node.Parent)
        {
            if (node is TypeSymbol2 type)
                return type.BaseTypes.Count > 0 ? type.BaseTypes[0] : TypeReference.ObjectType;
        }
        return TypeReference.ObjectType;
    }
}

internal sealed partial class TypeArgument
{
    /// <summary>The type of what the name refers to: a parameter's or variable's type, a member's type, or a named type itself.</summary>
    protected override LookupResult ComputeReturnType()
    {
        switch (Argument.OptionalItem)
        {
            case ParameterDeclaration parameter:
                return parameter.Type.Target;
            case Symbol member:
                return member.Scope4.Target;
            case DeclarationBase declaration:
                return declaration.CreateTypeReference().PlacedAt(Argument);
            default:
                return null;
        }
    }
}

internal sealed partial class CompositeExpression
{
    /// <summary>
    /// An array of the element type (<see cref="CallableSymbol"/> Result) with Position + 1 ranks, built
    /// on a copy of the element type placed at this node so that it resolves from here.
    /// </summary>
    protected override LookupResult ComputeReturnType()
    {
        if (Result.IsDefault)
            return null;
        LookupResult type = (LookupResult)ObjectTreeUtil.Clone(Result.Target, null);
        for (int rank = 0; rank <= Position.StoredValue; rank++)
            type = new ArrayTypeReference(type);
        type.Container = Result;
        return type;
    }
}

internal sealed partial class PropertyAccessor
{
    /// <summary>A unary operation has the type of its operand.</summary>
    protected override LookupResult ComputeReturnType()
    {
        return Value.Target.ReturnType;
    }
}
