/// <summary>Represents a line break inside a documentation paragraph.</summary>
internal sealed class WhitespaceNode : InlineNode2 {

	/// <summary>Gets whether this instance allows a parent.</summary>
	public override bool AllowsParent {
		get {
			return false;
			}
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
		writer.WriteText( "\n", false ).NewLine( 1 );
		SymbolNode.GetWhitespaceItem( settings ).MarkPending();
		}

	private WhitespaceNode() : base() {
		flags = BlockKind.LeadingSpace | BlockKind.TrailingSpace;
		}

	/// <summary>Gets the shared instance of this type.</summary>
	[Singleton]
	public static readonly WhitespaceNode Instance = new WhitespaceNode();
	}
