/// <summary>Represents a <c>para</c> element.</summary>
internal sealed class ParaNode : SymbolNode {
	private readonly IIndexedList<InlineNode2>	nodes;

	/// <summary>Gets the inline elements of the paragraph.</summary>
	[Indexed]
	public IReadOnlyList<InlineNode2> Nodes {
		get {
			return nodes;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public ParaNode( ISequence<InlineNode2> nodes = null ) : base() {
		this.nodes = SymbolFinder<InlineNode2>.SubstituteAll( nodes, this );
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new ParaNode( nodes );
		}

	/// <summary>Applies the checking rules to this instance and its descendants.</summary>
	public override void ApplyRules( ErrorCollector errors ) {
		base.ApplyRules( errors );

		errors.SelectPart( "Content", null);
		for ( int i = 0; i < nodes.Length; i++ ) {
			errors.SelectItem( i, nodes.GetAt( i ) );
			}
		errors.Leave();
		}

	/// <summary>Renders this instance using the specified writer.</summary>
	public override void Emit( CodeWriter writer, ScopedSettings settings ) {
		bool inline = settings.GetBool( "xmldoc-para-inline", false );
		if ( !inline ) {
			writer.OpenElement( "para" ).NewLine( 1 ).Indent( 1 );
			}

		for ( int i = 0; i < nodes.Length; i++ ) {
			nodes.GetAt( i ).Emit( writer, settings );
			}

		if ( !inline ) {
			writer.EnsureNewLine().Unindent( 1 ).Close().NewLine( 1 );
			}
		}

	/// <summary>Checks the content of this instance.</summary>
	protected override bool ResolveSelf() {
		return ChildrenCheck<InlineNode2>.AllResolved( nodes );
		}
	}
