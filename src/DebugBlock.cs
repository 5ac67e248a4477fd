using System;

/// <summary>
/// Represents the block containing debug code which is deleted when compiled without DEBUG.
/// </summary>
/// <remarks>
/// These always start as "#if DEBUG".
/// </remarks>
internal sealed class DebugBlock : Statement, IMaskedSource, IStatementFlags, IConverter<Statement, AccessMask>
{
	private readonly IIndexedList<Statement> statements;
	IReadOnlyList<Statement> IMaskedSource.Masks => statements;

	public IReadOnlyList<Statement> Statements => statements;

	public DebugBlock(ISequence<Statement> sequence = null) => statements = SymbolFinder<Statement>.SubstituteAll(sequence, this);

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => new DebugBlock(statements);

	/// <summary>
	/// Only direct children get the debug flag; nested statements take their flags from their own
	/// parent.
	/// </summary>
	public AccessMask GetFlags(Statement statement) => statements.Contains(statement) ? AccessMask.DebugStatement : AccessMask.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Statements", null);
		for (int x = 0; x < statements.Length; x++)
			collector.Set(x, statements.GetAt(x));
		collector.Unset();
	}

	/// <summary>
	/// Statements are indented inside the directive; the closing #endif comes back to the outer
	/// level.
	/// </summary>
	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		// It always starts with "#if DEBUG".
		writer.Write("#if DEBUG", false).Indent(1).NewLine(1);

		// No separator is written between statements here, so each child ends its own line.
		for (int i = 0; i < statements.Length; i++)
		{
			statements.GetAt(i).Emit(writer, settings);
		}

		// Then it ends with a new line and "#endif".
		writer.Unindent(1).NewLine(1).Write("#endif", false);
	}

	protected override bool IsSimple() => ChildrenCheck<Statement>.AllSimple(statements);
}
