/// <summary>
/// A try statement of the code model: the try body, the catch variable and body, and the finally
/// body, in that slot order.
/// </summary>
internal sealed class TryNode : Statement2
{
    public readonly ReferenceNode.SingleReference<ExceptionDocumentation>.NullableSingleReference TryBody;
    public readonly ReferenceNode.SingleReference<ParameterDeclaration>.NonCreatingSingleReference CatchVariable;
    public readonly ReferenceNode.SingleReference<ExceptionDocumentation>.NonCreatingSingleReference CatchBody;
    public readonly ReferenceNode.SingleReference<ExceptionDocumentation>.NonCreatingSingleReference FinallyBody;

    public override int ChildCount => 4;

    // The writers and the dependency walk name the slots so.
    public ReferenceNode.SingleReference<ExceptionDocumentation>.NullableSingleReference Body => TryBody;
    public ReferenceNode.SingleReference<ExceptionDocumentation>.NonCreatingSingleReference Handler => CatchBody;
    public ReferenceNode.SingleReference<ExceptionDocumentation>.NonCreatingSingleReference Cleanup => FinallyBody;
    public ReferenceNode.SingleReference<ParameterDeclaration>.NonCreatingSingleReference Variable => CatchVariable;
    public ReferenceNode.SingleReference<ParameterDeclaration>.NonCreatingSingleReference CatchParameter => CatchVariable;

    /// <summary>Where the C++ writer places the statement: a try with a finally body stands in braces of its own.</summary>
    public BlockContext Placement => FinallyBody.IsNotDefault ? BlockContext.Finally : BlockContext.Block;

    public TryNode()
    {
        TryBody = new ReferenceNode.SingleReference<ExceptionDocumentation>.NullableSingleReference(this);
        CatchVariable = new ReferenceNode.SingleReference<ParameterDeclaration>.NonCreatingSingleReference(this);
        CatchBody = new ReferenceNode.SingleReference<ExceptionDocumentation>.NonCreatingSingleReference(this);
        FinallyBody = new ReferenceNode.SingleReference<ExceptionDocumentation>.NonCreatingSingleReference(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        return index switch
        {
            0 => TryBody,
            1 => CatchVariable,
            2 => CatchBody,
            3 => FinallyBody,
            _ => null,
        };
    }
}
