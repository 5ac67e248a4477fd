/// <summary>
/// Represents an if-then and optional else block.
/// </summary>
/// <remarks>
/// If no else block exists then only the true block is generated.
/// </remarks>
internal sealed class IfStatement : Statement, IStatementFlags, IConverter<Statement, AccessMask>, IRuleSource, IExpressionFlags, IConverter<Expression, RuleFlags>
{
	private readonly Expression condition;
	Expression IRuleSource.Rule => condition;
	private readonly Statement falseStatement;
	private readonly Statement trueStatement;

	public Expression Condition => condition;

	[Indexed]
	public Statement FalseStatement => falseStatement;

	[Indexed]
	public Statement TrueStatement => trueStatement;

	/// <summary>
	/// The else branch is optional; Emit writes it only when falseStatement is not null, and Clone
	/// passes the same three children back.
	/// </summary>
	public IfStatement(Expression condition, Statement trueStatement, Statement falseStatement = null)
	{
		this.condition = SymbolFinder<Expression>.SubstituteIn(condition, this);
		this.falseStatement = SymbolFinder<Statement>.SubstituteIn(falseStatement, this);
		this.trueStatement = SymbolFinder<Statement>.SubstituteIn(trueStatement, this);
	}

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new IfStatement(condition, trueStatement, falseStatement);

	/// <summary>
	/// Only the stored condition reference is flagged IfCondition.
	/// </summary>
	public RuleFlags GetFlags(Expression expression) => ReferenceEquals(expression, condition) ? RuleFlags.IfCondition : RuleFlags.None;

	/// <summary>
	/// The false branch is checked first, so an object used as both branches reports IfFalse.
	/// </summary>
	public AccessMask GetFlags(Statement statement)
	{
		if (ReferenceEquals(statement, falseStatement))
			return AccessMask.IfFalse;
		if (ReferenceEquals(statement, trueStatement))
			return AccessMask.IfTrue;
		return AccessMask.None;
	}

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Expression", condition);
		collector.Set("StatementFalse", falseStatement);
		collector.Set("StatementTrue", trueStatement);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		writer.Write("if", false).Space(true).OpenParen();
		condition.Emit(writer, settings);
		writer.Close();
		// EmitBody puts a Block on the next line with its braces and indents any other branch one
		// level, so "if (c)" is followed by an indented "x = 1;" on its own line.
		trueStatement.EmitBody(writer, settings);

		if (falseStatement != null)
		{
			// else starts on its own line; an else-if chain comes out as "else" followed by the
			// nested if indented on the next line, since IfStatement keeps the base EmitBody.
			writer.NewLine(1).Write("else", false);
			falseStatement.EmitBody(writer, settings);
		}
	}

	protected override bool IsSimple() => ExpressionHelper.AllSimple(condition, trueStatement, falseStatement);
}
