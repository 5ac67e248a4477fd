/// <summary>Represents a <c>list</c> of a documentation comment.</summary>
internal sealed class ListNode : InlineNode2 {
	private readonly IIndexedList<DocBlockContent>	items;
	private readonly bool				isNumbered;

	/// <summary>Gets a value indicating whether this instance is a numbered list.</summary>
	[Indexed]
	public bool IsNumbered {
		get {
			return isNumbered;
			}
		}

	/// <summary>Gets the items of the list.</summary>
	[Indexed]
	public IReadOnlyList<DocBlockContent> Items {
		get {
			return items;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public ListNode( ISequence<DocBlockContent> items = null, bool isNumbered = false ) : base() {
		this.items = SymbolFinder<DocBlockContent>.SubstituteAll( items, this );
		this.isNumbered = isNumbered;
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new ListNode( items, isNumbered );
		}

	/// <summary>Applies the checking rules to this instance and its descendants.</summary>
	public override void ApplyRules( ErrorCollector errors ) {
		base.ApplyRules( errors );

		errors.SelectPart( "Items", null);
		for ( int i = 0; i < items.Length; i++ ) {
			errors.SelectItem( i, items.GetAt( i ) );
			}
		errors.Leave();
		}

	/// <summary>Renders this instance using the specified writer.</summary>
	public override void Emit( CodeWriter writer, ScopedSettings settings ) {
		writer.EnsureNewLine();
		writer.Open( "<list", "</list>" )
			.TextSpace( true )
			.WriteText( "type", false )
			.WriteText( "=", false )
			.Open( "\"" )
			.WriteText( isNumbered ? "number" : "bullet", false )
			.Close()
			.WriteText( ">", false )
			.NewLine( 1 )
			.Indent( 1 );

		for ( int i = 0; i < items.Length; i++ ) {
			writer.EnsureNewLine();
			writer.OpenElement( "item" ).Indent( 1 ).NewLine( 1 );
			SymbolNode.GetWhitespaceItem( settings ).MarkPending();
			items.GetAt( i ).Emit( writer, settings );
			writer.EnsureNewLine().Unindent( 1 ).Close();
			}
		writer.EnsureNewLine().Unindent( 1 ).Close().NewLine( 1 );
		SymbolNode.GetWhitespaceItem( settings ).MarkPending();
		}

	/// <summary>Checks the content of this instance.</summary>
	protected override bool ResolveSelf() {
		return ChildrenCheck<DocBlockContent>.AllResolved( items );
		}
	}
