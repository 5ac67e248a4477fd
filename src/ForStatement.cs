/*
 * Models a for loop with an optional loop variable, a condition, a list of increment expressions
 * and a body, and writes it out as C-like source. Each child is passed through SymbolFinder with
 * this node as owner. The GetFlags overloads tell each child its role by reference, and
 * Statement.Flags uses them when a body has no attached flags. Emit writes the header pieces in
 * order and then the body through EmitBody.
 */
using System;

/// <summary>
/// Represents a for-loop statement.
/// </summary>
internal sealed class ForStatement : Statement, IDescriptorSource, IConverter<ConstantSymbol, ResolutionState>, IMaskedValue, IStatementFlags, IConverter<Statement, AccessMask>, IExpressionFlags, IConverter<Expression, RuleFlags>
{
	private readonly Expression condition;
	private readonly IIndexedList<Expression> increments;
	private readonly Statement statement;
	Statement IMaskedValue.Mask => statement;
	private readonly ConstantSymbol variable;

	[Indexed]
	public Expression Condition => condition;

	[Indexed]
	public IReadOnlyList<Expression> Increments => increments;

	public Statement Statement2 => statement;

	public ConstantSymbol Variable => variable;
	ConstantSymbol IDescriptorSource.Descriptor => variable;

	public ForStatement(Statement body, Expression loopCondition, ConstantSymbol loopVariable = null, ISequence<Expression> loopIncrements = null)
	{
		statement = SymbolFinder<Statement>.SubstituteIn(body, this);
		condition = SymbolFinder<Expression>.SubstituteIn(loopCondition, this);
		variable = SymbolFinder<ConstantSymbol>.SubstituteIn(loopVariable, this);
		increments = SymbolFinder<Expression>.SubstituteAll(loopIncrements, this);
	}

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new ForStatement(statement, condition, variable, increments);

	/// <summary>
	/// The condition is tested before the increments, so an expression that is both the condition
	/// and an increment reports ForCondition.
	/// </summary>
	public RuleFlags GetFlags(Expression expression)
	{
		if (ReferenceEquals(expression, condition))
			return RuleFlags.ForCondition;
		if (increments.Contains(expression))
			return RuleFlags.ForIncrement;
		return RuleFlags.None;
	}

	public AccessMask GetFlags(Statement value) => ReferenceEquals(statement, value) ? AccessMask.ForBody : AccessMask.None;

	public ResolutionState GetFlags(ConstantSymbol symbol) => ReferenceEquals(symbol, variable) ? ResolutionState.ForVariable : ResolutionState.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Statement", statement);
		collector.Set("Condition", condition);
		collector.Set("Increment", null);
		for (int x = 0; x < increments.Length; x++)
			collector.Set(x, increments.GetAt(x));
		collector.Unset();
		collector.Set("Variable", variable);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		writer.Write("for", false).Space(true).OpenParen();

		// A missing variable leaves the first clause empty, giving "for (; " condition ";" and so
		// on.
		if (variable != null)
		{
			variable.Emit(writer, settings);
		}

		writer.Semicolon(true).Space(true);
		condition.Emit(writer, settings);
		writer.Semicolon(true);

		// Each increment gets a leading space, and every increment but the first gets a comma
		// before it: two increments a and b give "; a, b" before the closing parenthesis, and none
		// gives just ";" before it.
		for (int x = 0; x < increments.Length; x++)
		{
			if (x > 0)
			{
				writer.Comma(true); // Increments are separated by commas.
			}
			writer.Space(true);
			increments.GetAt(x).Emit(writer, settings);
		}

		writer.Close();
		statement.EmitBody(writer, settings);
	}

	protected override bool IsSimple() => ExpressionHelper.AllSimple(variable, condition, statement) & ChildrenCheck<Expression>.AllSimple(increments);
}
