using System;

/// <summary>
/// Represents a block of statements.
/// </summary>
/// <remarks>
/// It may contain no statements, a single statement or large amounts of statements.<para/>
/// It is the statement version of the left and right curly braces in C-like languages.
/// </remarks>
internal sealed class Block : Statement, IMaskedSource, IStatementFlags, IConverter<Statement, AccessMask>
{
	private readonly IIndexedList<Statement> statements;
	IReadOnlyList<Statement> IMaskedSource.Masks => statements;

	public IReadOnlyList<Statement> Statements => statements;

	/// <summary>
	/// A null sequence gives an empty block, which still writes its braces.
	/// </summary>
	public Block(ISequence<Statement> sequence = null) => statements = SymbolFinder<Statement>.SubstituteAll(sequence, this);

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override Block ToBlock() => this;

	/// <summary>
	/// Clone passes the current children, which the constructor attaches to the new block.
	/// </summary>
	public override SymbolNode Clone() => new Block(statements);

	public AccessMask GetFlags(Statement statement) => statements.Contains(statement) ? AccessMask.BlockStatement : AccessMask.None;

	public override void ApplyRules(ErrorCollector collector)
	{
		base.ApplyRules(collector);
		collector.Set("Statements", null);
		for (int x = 0; x < statements.Length; x++)
			collector.Set(x, statements.GetAt(x));
		collector.Unset();
	}

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		writer.OpenBrace().Indent(1);

		// BeginLine starts each statement on its own line inside the braces.
		for (int i = 0; i < statements.Length; i++)
		{
			writer.BeginLine();
			statements.GetAt(i).Emit(writer, settings);
		}

		// The closing brace is written one level out from the statements, on a fresh line.
		writer.Unindent(1).NewLine(1).Close();
	}

	protected override bool IsSimple() => ChildrenCheck<Statement>.AllSimple(statements);

	/// <summary>
	/// Blocks are not indented as a whole; only their contents are, inside Emit.
	/// </summary>
	internal override void EmitBody(CodeWriter writer, ScopedSettings settings)
	{
		writer.NewLine(1);
		Emit(writer, settings);
	}
}
