/// <summary>Represents a <c>see</c> element.</summary>
internal sealed class SeeNode : InlineNode2 {
	private readonly MemberRefNode	reference;

	/// <summary>Gets the referenced member.</summary>
	[Indexed]
	public MemberRefNode Reference {
		get {
			return reference;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public SeeNode( MemberRefNode reference, BlockKind flags = default( BlockKind ) ) : base() {
		this.reference = SymbolFinder<MemberRefNode>.SubstituteIn( reference, this );
		this.flags = flags;
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new SeeNode( reference, flags );
		}

	/// <summary>Applies the checking rules to this instance and its descendants.</summary>
	public override void ApplyRules( ErrorCollector errors ) {
		base.ApplyRules( errors );

		errors.SelectPart( "Reference", reference );
		}

	/// <summary>Renders this instance using the specified writer.</summary>
	public override void Emit( CodeWriter writer, ScopedSettings settings ) {
		base.Emit( writer, settings );
		writer.Open( "<see", "/>" )
			.TextSpace( true )
			.WriteText( "cref", false )
			.WriteText( "=", false )
			.Open( "\"" );
		reference.Emit( writer, settings );
		writer.Close().Close();
		}

	/// <summary>Checks the content of this instance.</summary>
	protected override bool ResolveSelf() {
		return ExpressionHelper.Resolve( reference );
		}
	}
