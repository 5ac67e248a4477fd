/// <summary>
/// Represents a do-while-loop statement.
/// </summary>
internal sealed class DoWhileStatement : Statement, IRuleSource, IExpressionFlags, IConverter<Expression, RuleFlags>, IStatementFlags, IConverter<Statement, AccessMask>
{
	private readonly Block body;
	private readonly Expression condition;
	Expression IRuleSource.Rule => condition;

	[Indexed]
	public Block Body => body;

	public Expression Condition => condition;

	/// <summary>
	/// Body and condition are each passed through SymbolFinder.SubstituteIn with this node, and
	/// Clone hands the same children back to this constructor.
	/// </summary>
	public DoWhileStatement(Block body, Expression condition)
	{
		this.body = SymbolFinder<Block>.SubstituteIn(body, this);
		this.condition = SymbolFinder<Expression>.SubstituteIn(condition, this);
	}

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new DoWhileStatement(body, condition);

	public RuleFlags GetFlags(Expression expression) => ReferenceEquals(expression, condition) ? RuleFlags.DoWhileCondition : RuleFlags.None;

	/// <summary>
	/// Statement.Flags falls back to these GetFlags overloads when a child has no attached flags;
	/// only the exact body reference gets DoWhileBody.
	/// </summary>
	public AccessMask GetFlags(Statement statement) => ReferenceEquals(statement, body) ? AccessMask.DoWhileBody : AccessMask.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Body", body);
		collector.Set("Expression", condition);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		// The body is a Block whose Emit writes the braces, so the output reads "do", the braced
		// body, then " while (" condition ");" on the same line as the closing brace.
		writer.Write("do", false).NewLine(1);
		body.Emit(writer, settings);
		writer.Space(true).Write("while", false).Space(true).OpenParen();
		condition.Emit(writer, settings);
		writer.Close().Semicolon(true);
	}

	protected override bool IsSimple() => ExpressionHelper.AllSimple(body, condition, null);
}
