/// <summary>A parenthesized expression "(inner)" that a name can stand for, as in an attribute argument.</summary>
internal sealed class ParenthesizedNode : SymbolNode
{
    private readonly Expression inner;

    public ParenthesizedNode(Expression inner)
    {
        this.inner = SymbolFinder<Expression>.SubstituteIn(inner, this);
    }

    /// <summary>The expression inside the parentheses.</summary>
    public Expression Inner => inner;

    /// <summary>The group the parentheses form: this node.</summary>
    public ParenthesizedNode Group => this;

    public override void Accept(IVisitor visitor, object context = null) => inner.Accept(visitor, context);

    public override SymbolNode Clone() => new ParenthesizedNode(inner);

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.OpenParen();
        inner.Emit(writer, settings);
        writer.Close();
    }
}
