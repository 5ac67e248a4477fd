/// <summary>
/// Represents a foreach-loop declaration.
/// </summary>
internal sealed class ForEachStatement : Statement, IDescriptorSource, IConverter<ConstantSymbol, ResolutionState>, IRuleSource, IExpressionFlags, IConverter<Expression, RuleFlags>, IMaskedValue, IStatementFlags, IConverter<Statement, AccessMask>
{
	private readonly Expression expression;
	Expression IRuleSource.Rule => expression;
	private readonly Statement statement;
	Statement IMaskedValue.Mask => statement;
	private readonly ConstantSymbol variable;

	public Expression Expression => expression;

	public Statement Statement3 => statement;

	public ConstantSymbol Variable => variable;
	ConstantSymbol IDescriptorSource.Descriptor => variable;

	/// <summary>
	/// StripValue is called on the loop variable before it is stored, so a null loop variable is
	/// not accepted, and Clone strips the already stored variable again.
	/// </summary>
	public ForEachStatement(ConstantSymbol loopVariable, Expression collection, Statement body)
	{
		variable = SymbolFinder<ConstantSymbol>.SubstituteIn(loopVariable.StripValue(), this);
		expression = SymbolFinder<Expression>.SubstituteIn(collection, this);
		statement = SymbolFinder<Statement>.SubstituteIn(body, this);
	}

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new ForEachStatement(variable, expression, statement);

	/// <summary>
	/// Three GetFlags overloads report this node's role for the collection expression, the body
	/// statement and the loop variable; each matches by reference and returns None for anything
	/// else, and this is what Statement.Flags sees for a body with no attached flags.
	/// </summary>
	public RuleFlags GetFlags(Expression value) => ReferenceEquals(value, expression) ? RuleFlags.ForEachExpression : RuleFlags.None;

	public AccessMask GetFlags(Statement value) => ReferenceEquals(statement, value) ? AccessMask.ForEachBody : AccessMask.None;

	public ResolutionState GetFlags(ConstantSymbol symbol) => ReferenceEquals(symbol, variable) ? ResolutionState.ForEachVariable : ResolutionState.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Variable", variable);
		collector.Set("Expression", expression);
		collector.Set("Statement", statement);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		// Start with foreach then ( then the variable then in then the expression then ) then the statement.
		writer.Write("foreach", false).Space(true).OpenParen();
		// The layout is "foreach (" variable " in " collection ")" with the body written by
		// EmitBody, so a Block follows on a new line with its braces and any other statement is
		// indented one level on the next line.
		variable.Emit(writer, settings);
		writer.Space(true).Write("in", false).Space(true);
		expression.Emit(writer, settings);
		writer.Close();
		statement.EmitBody(writer, settings);
	}

	protected override bool IsSimple() => ExpressionHelper.AllSimple(variable, expression, statement);
}
