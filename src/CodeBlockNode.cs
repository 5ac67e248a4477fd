/// <summary>Represents a <c>code</c> block of a documentation comment.</summary>
internal sealed class CodeBlockNode : InlineNode2 {
	private readonly DocCommentParser	lines;

	/// <summary>Gets whether this instance allows a parent.</summary>
	public override bool AllowsParent {
		get {
			return false;
			}
		}

	/// <summary>Gets the lines of the code block.</summary>
	[Indexed]
	public DocCommentParser Lines {
		get {
			return lines;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public CodeBlockNode( DocCommentParser lines ) : base() {
		this.lines = lines;
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return this;
		}

	/// <summary>Renders this instance using the specified writer.</summary>
	public override void Emit( CodeWriter writer, ScopedSettings settings ) {
		writer.EnsureNewLine().OpenElement( "code" ).Indent( 1 );
		for ( int i = 0; i < lines.LineCount; i++ ) {
			writer.NewLine( 1 ).WriteText( lines.GetLine( i ), false );
			}
		writer.EnsureNewLine().Unindent( 1 ).Close();
		}
	}
