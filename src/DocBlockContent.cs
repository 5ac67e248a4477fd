/// <summary>Represents a block of paragraphs inside a documentation comment.</summary>
internal sealed class DocBlockContent : SymbolNode {
	private readonly IIndexedList<ParaNode>	blocks;

	/// <summary>Gets the paragraphs of this block.</summary>
	[Indexed]
	public IReadOnlyList<ParaNode> Blocks {
		get {
			return blocks;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public DocBlockContent( ISequence<ParaNode> blocks = null ) : base() {
		this.blocks = SymbolFinder<ParaNode>.SubstituteAll( blocks, this );
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new DocBlockContent( blocks );
		}

	/// <summary>Applies the checking rules to this instance and its descendants.</summary>
	public override void ApplyRules( ErrorCollector errors ) {
		base.ApplyRules( errors );

		errors.SelectPart( "Content", null);
		for ( int i = 0; i < blocks.Length; i++ ) {
			errors.SelectItem( i, blocks.GetAt( i ) );
			}
		errors.Leave();
		}

	/// <summary>Renders this instance using the specified writer.</summary>
	public override void Emit( CodeWriter writer, ScopedSettings settings ) {
		WordTokenizer tokenizer = new WordTokenizer( null );

		settings.ResetScope();
		settings.Set( "xmldoc-item-whitespace", tokenizer );

		if ( blocks.Length == 1 ) {
			settings.SetBool( "xmldoc-para-inline", true );
			}
		for ( int i = 0; i < blocks.Length; i++ ) {
			blocks.GetAt( i ).Emit( writer, settings );
			}

		settings.Pop();
		}

	/// <summary>Checks the content of this instance.</summary>
	protected override bool ResolveSelf() {
		return ChildrenCheck<ParaNode>.AllResolved( blocks );
		}
	}
