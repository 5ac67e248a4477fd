/// <summary>Represents a run of text, optionally rendered as inline code.</summary>
internal sealed class TextNode2 : InlineNode2 {
	private readonly bool	isCode;
	private readonly string	text;

	/// <summary>Gets whether this instance allows a parent.</summary>
	public override bool AllowsParent {
		get {
			return false;
			}
		}

	/// <summary>Gets the text of this instance.</summary>
	[Indexed]
	public string Text {
		get {
			return text;
			}
		}

	/// <summary>Gets a value indicating whether the text is rendered inside a <c>c</c> element.</summary>
	[Indexed]
	public bool IsCref {
		get {
			return isCode;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public TextNode2( string text, bool escapeRaw = false, bool isCode = false, BlockKind flags = default( BlockKind ) ) : base() {
		Pair<string, BlockKind> split = WordTokenizer.Split( text, null );
		this.text = escapeRaw ? EscapeMap.EscapeRaw( split.First ) : split.First;
		this.isCode = isCode;
		this.flags = split.Second | flags;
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
		base.Emit( writer, settings );
		if ( isCode ) {
			writer.OpenElement( "c" );
			}
		writer.WriteText( EscapeMap.Escape( text ), false );
		if ( isCode ) {
			writer.Close();
			}
		}

	/// <summary>The escaping applied to XML special characters.</summary>
	public static readonly TextEscaper EscapeMap = TextEscaper.Empty
		.WithReplacement( "<", "&lt;", 0 )
		.WithReplacement( ">", "&gt;", 0 )
		.WithReplacement( "&", "&amp;", 0 );
	}
