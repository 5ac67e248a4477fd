/// <summary>
/// A statement (break, continue) that may interrupt a loop's execution.
/// </summary>
internal sealed class JumpStatement : Statement
{
	private readonly string keyword;

	public override bool AllowsParent => false;

	[Indexed]
	public string Keyword => keyword;

	[Factory]
	public static JumpStatement FromKeyword(string name) => name == Break.Keyword ? Break : name == Continue.Keyword ? Continue : null;

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	/// <summary>
	/// The two instances are shared singletons and cannot take a parent, so Clone returns the same
	/// object.
	/// </summary>
	public override SymbolNode Clone() => this;

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		writer.Write(keyword, false).Semicolon(true);
	}

	private JumpStatement(string name) => keyword = name;

	[Singleton]
	public static readonly JumpStatement Break = new JumpStatement("break");// break statements interrupt a switch or loop.

	[Singleton]
	public static readonly JumpStatement Continue = new JumpStatement("continue");// continue statements skip to the next loop iteration.
}
