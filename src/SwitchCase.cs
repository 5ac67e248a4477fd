/*
 * Models one case label of a switch, holding an optional value and the statements under it, and
 * writes them as source. A null value becomes the default label. GetFlags reports CaseValue for
 * the stored value and CaseStatement for any listed statement, and Statement.Flags picks these up
 * for children without attached flags.
 */
using System;

/// <summary>
/// Represents the Case statements in switch statements.
/// </summary>
/// <remarks>
/// It is composed of a list of statement objects and a value; a missing value means "default".
/// </remarks>
internal sealed class SwitchCase : SymbolNode, IMaskedSource, IStatementFlags, IConverter<Statement, AccessMask>, IExpressionFlags, IConverter<Expression, RuleFlags>
{
	private readonly IIndexedList<Statement> statements;
	IReadOnlyList<Statement> IMaskedSource.Masks => statements;
	private readonly Expression value;

	public IReadOnlyList<Statement> Statements => statements;

	[Indexed]
	public Expression Value => value;

	public SwitchCase(Expression value, ISequence<Statement> statements = null)
	{
		this.value = SymbolFinder<Expression>.SubstituteIn(value, this);
		this.statements = SymbolFinder<Statement>.SubstituteAll(statements, this);
	}

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new SwitchCase(value, statements);

	public RuleFlags GetFlags(Expression expression) => ReferenceEquals(expression, value) ? RuleFlags.CaseValue : RuleFlags.None;

	public AccessMask GetFlags(Statement statement) => statements.Contains(statement) ? AccessMask.CaseStatement : AccessMask.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Statements", null);
		for (int i = 0; i < statements.Length; i++)
			collector.Set(i, statements.GetAt(i));
		collector.Unset();
		collector.Set("Value", value);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		if (value == null)
		{
			writer.Write("default", false);
		}
		else
		{
			writer.Write("case", false).Space(true);
			value.Emit(writer, settings);
		}

		writer.Colon();

		// One statement goes through EmitBody, so a Block follows on the next line with its braces
		// and any other statement is indented one level; several statements are each written on a
		// new indented line; an empty list writes nothing after the colon, so labels can stack.
		if (statements.Length == 1)
		{
			statements.GetAt(0).EmitBody(writer, settings);
		}
		else if (statements.Length > 1)
		{
			writer.Indent(1);

			for (int i = 0; i < statements.Length; i++)
			{
				writer.NewLine(1);
				statements.GetAt(i).Emit(writer, settings);
			}

			writer.Unindent(1);
		}
	}

	protected override bool IsSimple() => ChildrenCheck<Statement>.AllSimple(statements) & ExpressionHelper.AllSimple(value);
}
