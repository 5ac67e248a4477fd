/// <summary>
/// Represents a variable declaration statement.
/// </summary>
internal sealed class VariableStatement : Statement, IDescriptorSource, IConverter<ConstantSymbol, ResolutionState>
{
	private readonly ConstantSymbol variable;

	public ConstantSymbol Variable => variable;
	ConstantSymbol IDescriptorSource.Descriptor => variable;

	/// <summary>
	/// The symbol is passed through SymbolFinder.SubstituteIn with this node, and Clone rebuilds
	/// from the stored symbol.
	/// </summary>
	public VariableStatement(ConstantSymbol symbol) => variable = SymbolFinder<ConstantSymbol>.SubstituteIn(symbol, this);

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new VariableStatement(variable);

	/// <summary>
	/// Only the stored variable reference is flagged VariableDeclaration; any other symbol gets
	/// None.
	/// </summary>
	public ResolutionState GetFlags(ConstantSymbol symbol) => ReferenceEquals(symbol, variable) ? ResolutionState.VariableDeclaration : ResolutionState.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Variable", variable);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		// The whole declaration comes from the variable's own Emit, and this statement only adds
		// the closing semicolon.
		variable.Emit(writer, settings);
		writer.Semicolon(true);
	}

	protected override bool IsSimple() => ExpressionHelper.AllSimple(variable);
}
