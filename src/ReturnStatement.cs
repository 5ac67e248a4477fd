/// <summary>
/// Represents the return statement generator.
/// </summary>
internal sealed class ReturnStatement : Statement, IExpressionFlags, IConverter<Expression, RuleFlags>
{
	private readonly Expression value;

	[Indexed]
	public Expression Value3 => value;

	/// <summary>
	/// The value is optional; a null value is kept and makes Emit write a bare "return;".
	/// </summary>
	public ReturnStatement(Expression value = null) => this.value = SymbolFinder<Expression>.SubstituteIn(value, this);

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new ReturnStatement(value);

	/// <summary>
	/// Only the stored value reference gets ReturnValue; when no value is set, any expression gets
	/// None.
	/// </summary>
	public RuleFlags GetFlags(Expression expression) => ReferenceEquals(expression, value) ? RuleFlags.ReturnValue : RuleFlags.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Value", value);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		writer.Write("return", false);
		// With a value the output is "return", a space, the value and a semicolon, as in "return
		// x;".
		if (value != null)
		{
			writer.Space(true);
			value.Emit(writer, settings);
		}
		writer.Semicolon(true);
	}

	protected override bool IsSimple() => ExpressionHelper.AllSimple(value);
}
