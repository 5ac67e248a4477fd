/// <summary>
/// Represents an expression that ignores its return value.
/// </summary>
internal sealed class ExpressionStatement : Statement, IRuleSource, IExpressionFlags, IConverter<Expression, RuleFlags>
{
	private readonly Expression expression;
	Expression IRuleSource.Rule => expression;

	public Expression Expression => expression;

	/// <summary>
	/// The expression is passed through SymbolFinder.SubstituteIn with this node, and Clone
	/// rebuilds from the stored child.
	/// </summary>
	public ExpressionStatement(Expression value) => expression = SymbolFinder<Expression>.SubstituteIn(value, this);

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new ExpressionStatement(expression);

	/// <summary>
	/// Only the stored expression reference is flagged ExpressionStatement; any other expression,
	/// even an equal one, gets None.
	/// </summary>
	public RuleFlags GetFlags(Expression value) => ReferenceEquals(value, expression) ? RuleFlags.ExpressionStatement : RuleFlags.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Expression", expression);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		// A statement is the expression followed by a semicolon, so an expression written as
		// "f(x)" becomes "f(x);".
		expression.Emit(writer, settings);
		writer.Semicolon(true);
	}

	protected override bool IsSimple() => ExpressionHelper.AllSimple(expression);
}
