/*
 * Models a try statement with a try block, an optional catch clause and an optional finally block,
 * and writes it as source. The constructor keeps the catch variable and catch block only as a
 * pair, so Emit can rely on the variable whenever a catch block is present. GetFlags overloads
 * tell each child block and the catch variable their role by reference, which Statement.Flags uses
 * for blocks without attached flags.
 */
using System;

/// <summary>
/// Represents a try-catch statement.
/// </summary>
/// <remarks>
/// The catch variable and block are only kept when both are given.
/// </remarks>
internal sealed class TryStatement : Statement, IDescriptorSource, IConverter<ConstantSymbol, ResolutionState>, IStatementFlags, IConverter<Statement, AccessMask>
{
	private readonly Block catchBody;
	private readonly ConstantSymbol catchVariable;
	private readonly Block finallyBody;
	private readonly Block tryBody;

	[Indexed]
	public Block CatchBody => catchBody;

	[Indexed]
	public Block FinallyBody => finallyBody;

	[Indexed]
	public Block TryBody => tryBody;

	public ConstantSymbol CatchVariable => catchVariable;
	ConstantSymbol IDescriptorSource.Descriptor => catchVariable;

	public TryStatement(Block tryBlock, ConstantSymbol caught, Block caughtBlock, Block finallyBlock)
	{
		// If either the catch variable or the catch block is null, both are dropped, so a variable
		// with no block yields a try with no catch clause.
		bool caughtNull = caught == null || caughtBlock == null;
		tryBody = SymbolFinder<Block>.SubstituteIn(tryBlock, this);
		catchVariable = SymbolFinder<ConstantSymbol>.SubstituteIn(caughtNull ? null : caught.StripValue(), this);
		catchBody = SymbolFinder<Block>.SubstituteIn(caughtNull ? null : caughtBlock, this);
		finallyBody = SymbolFinder<Block>.SubstituteIn(finallyBlock, this);
	}

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new TryStatement(tryBody, catchVariable, catchBody, finallyBody);

	public AccessMask GetFlags(Statement statement)
	{
		if (ReferenceEquals(statement, tryBody))
			return AccessMask.TryBody;
		if (ReferenceEquals(statement, catchBody))
			return AccessMask.CatchBody;
		if (ReferenceEquals(statement, finallyBody))
			return AccessMask.FinallyBody;
		return AccessMask.None;
	}

	public ResolutionState GetFlags(ConstantSymbol symbol) => ReferenceEquals(symbol, catchVariable) ? ResolutionState.CatchVariable : ResolutionState.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("CatchBody", catchBody);
		collector.Set("CatchVariable", catchVariable);
		collector.Set("FinallyBody", finallyBody);
		collector.Set("TryBody", tryBody);
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		writer.Write("try", false).NewLine(1);
		tryBody.Emit(writer, settings);

		if (catchBody != null)
		{
			writer.NewLine(1).Write("catch", false).OpenParen();
			// catchVariable is known to be set here because the constructor only keeps catchBody
			// together with it.
			catchVariable.Type.Emit(writer, settings);

			// A variable whose name equals IgnoreType writes only the type, as in
			// "catch(Exception)"; any other name is written after a space.
			if (!catchVariable.Name.Equals(IgnoreType))
			{
				writer.Space(true).Write(catchVariable.Name.DisplayText, false);
			}

			writer.Close().NewLine(1);
			catchBody.Emit(writer, settings);
		}

		if (finallyBody != null)
		{
			writer.NewLine(1).Write("finally", false).NewLine(1);
			finallyBody.Emit(writer, settings);
		}
	}

	/// <summary>
	/// Using &amp; rather than &amp;&amp; makes both halves evaluate.
	/// </summary>
	protected override bool IsSimple() => ExpressionHelper.AllSimple(catchVariable, catchBody, null) & ExpressionHelper.AllSimple(tryBody, finallyBody, null);

	public static readonly MethodName IgnoreType = new MethodName("ignore");// It means there is no variable to catch.
}
