/// <summary>
/// Represents the code that generates a thrown error.
/// </summary>
internal sealed class ThrowStatement : Statement, IExpressionFlags, IConverter<Expression, RuleFlags>
{
	private readonly Expression value;

	[Indexed]
	public Expression Value4 => value;

	/// <summary>
	/// The value is optional; when it is null, Emit writes a bare "throw;", the C# form that
	/// rethrows the current exception inside a catch block.
	/// </summary>
	public ThrowStatement(Expression value = null) => this.value = SymbolFinder<Expression>.SubstituteIn(value, this);

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new ThrowStatement(value);

	/// <summary>
	/// Only the stored value reference is flagged ThrowValue; everything else gets None.
	/// </summary>
	public RuleFlags GetFlags(Expression expression) => ReferenceEquals(expression, value) ? RuleFlags.ThrowValue : RuleFlags.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Value", value);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		// It starts with throw, then space, Value and a final semicolon.
		writer.Write("throw", false);
		// A value adds a space before it, giving output such as "throw e;".
		if (value != null)
		{
			writer.Space(true);
			value.Emit(writer, settings);
		}
		writer.Semicolon(true);
	}

	protected override bool IsSimple() => ExpressionHelper.AllSimple(value);
}
