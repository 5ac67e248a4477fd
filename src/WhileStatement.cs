/// <summary>
/// Represents the while-loop generator.
/// </summary>
internal sealed class WhileStatement : Statement, IMaskedValue, IStatementFlags, IConverter<Statement, AccessMask>, IRuleSource, IExpressionFlags, IConverter<Expression, RuleFlags>
{
	private readonly Expression expression;
	Expression IRuleSource.Rule => expression;
	private readonly Statement statement;
	Statement IMaskedValue.Mask => statement;

	public Expression Expression => expression;

	public Statement Statement4 => statement;

	/// <summary>
	/// The parameters come body first, then condition, and Clone passes them back in the same
	/// order.
	/// </summary>
	public WhileStatement(Statement statement, Expression expression)
	{
		this.statement = SymbolFinder<Statement>.SubstituteIn(statement, this);
		this.expression = SymbolFinder<Expression>.SubstituteIn(expression, this);
	}

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new WhileStatement(statement, expression);

	public RuleFlags GetFlags(Expression value) => ReferenceEquals(value, expression) ? RuleFlags.WhileCondition : RuleFlags.None;

	/// <summary>
	/// GetFlags matches children by reference: the stored condition gets WhileCondition and the
	/// stored body gets WhileBody, which Statement.Flags returns for a body without attached flags.
	/// </summary>
	public AccessMask GetFlags(Statement value) => ReferenceEquals(value, statement) ? AccessMask.WhileBody : AccessMask.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Statement", statement);
		collector.Set("Expression", expression);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		writer.Write("while", false).Space(true).OpenParen();
		expression.Emit(writer, settings);
		// The body is written with its own Emit after a line break, not through EmitBody as in the
		// if and for statements, so a body that is not a Block gets no extra indentation here.
		writer.Close().NewLine(1);
		statement.Emit(writer, settings);
	}

	protected override bool IsSimple() => ExpressionHelper.AllSimple(statement, expression, null);
}
