/// <summary>
/// Contains comment lines that are written before a declaration or a line of code.
/// </summary>
/// <remarks>
/// Each line is written as "// the comment".
/// </remarks>
internal sealed class CommentBlock : Statement
{
	private readonly DocCommentParser lines;

	/// <summary>
	/// Comment blocks cannot be given a parent, which is why Clone can return the same instance.
	/// </summary>
	public override bool AllowsParent => false;

	[Indexed]
	public DocCommentParser Lines => lines;

	public CommentBlock(DocCommentParser lines) => this.lines = lines;

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone() => this;

	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{
		// Lines are written verbatim so the writer does not reformat the comment text.
		writer.BeginVerbatim(true);

		for (int x = 0; x < lines.LineCount; x++)
		{
			writer.Write("//", false);
			string comment = lines.GetLine(x);

			// An empty line is written as bare "//" with no trailing space.
			if (comment.Length > 0)
			{
				writer.Space(true).Write(comment, false);
			}

			writer.NewLine(1);
		}

		writer.EndVerbatim();
	}
}
