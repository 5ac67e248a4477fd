/// <summary>
/// Represents a switch statement with its case labels.
/// </summary>
internal sealed class SwitchStatement : Statement, IRuleSource, IExpressionFlags, IConverter<Expression, RuleFlags>
{
	private readonly IIndexedList<SwitchCase> cases;
	private readonly Expression expression;
	Expression IRuleSource.Rule => expression;

	[Indexed]
	public IReadOnlyList<SwitchCase> Cases => cases;

	public Expression Expression => expression;

	public SwitchStatement(Expression expression, ISequence<SwitchCase> cases)
	{
		this.expression = SymbolFinder<Expression>.SubstituteIn(expression, this);
		this.cases = SymbolFinder<SwitchCase>.SubstituteAll(cases, this);
	}

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new SwitchStatement(expression, cases);

	public RuleFlags GetFlags(Expression value) => ReferenceEquals(value, expression) ? RuleFlags.SwitchExpression : RuleFlags.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		// The cases are reported by index under a "Cases" entry, and that entry is closed with
		// Unset before the switch expression is set.
		collector.Set("Cases", null);
		for (int i = 0; i < cases.Length; i++)
			collector.Set(i, cases.GetAt(i));
		collector.Unset();
		collector.Set("Expression", expression);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		writer.Write("switch", false).Space(true).OpenParen();
		expression.Emit(writer, settings);
		// The header is followed by an opening brace on its own line, and the first case goes on
		// the next, indented line.
		writer.Close().NewLine(1).OpenBrace().Indent(1).NewLine(1);

		for (int x = 0; x < cases.Length; x++)
		{
			var switchCase = cases.GetAt(x);
			// Take three cases: "case 1:" with no statements, "case 2:" with statements, and
			// "default:" last. There is one line break after case 1, so the labels stay adjacent,
			// two after case 2, and one after default because it is last.
			switchCase.Emit(writer, settings);
			// Non-empty cases other than the last are followed by a blank line.
			writer.NewLine(x < cases.Length - 1 && switchCase.Statements.Length > 0 ? 2 : 1);
		}

		writer.Unindent(1).Close();
	}

	protected override bool IsSimple() => ChildrenCheck<SwitchCase>.AllSimple(cases) & ExpressionHelper.AllSimple(expression);
}
