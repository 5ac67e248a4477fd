/// <summary>Base of the inline elements of a documentation paragraph.</summary>
internal abstract class InlineNode2 : SymbolNode {

	/// <summary>The whitespace flags of this instance.</summary>
	protected BlockKind flags;

	/// <summary>Gets the whitespace flags of this instance.</summary>
	[Indexed]
	public BlockKind Flags {
		get {
			return flags;
			}
		}

	/// <summary>Renders this instance using the specified writer.</summary>
	public override void Emit( CodeWriter writer, ScopedSettings settings ) {
		if ( SymbolNode.GetWhitespaceItem( settings ).ApplyFlags( Flags ) ) {
			writer.TextSpace( true );
			}
		}

	protected InlineNode2() {
		}
	}
