/// <summary>Represents a <c>returns</c> or <c>value</c> entry of a documentation comment.</summary>
internal sealed partial class ValueNode : SymbolNode, IHeaderProvider, IMarkerSource {
	private readonly DocBlockContent	content;
	private readonly ContractExpression	contract;
	private readonly bool			isReturns;

	/// <summary>Gets the description of the value.</summary>
	public DocBlockContent Content {
		get {
			return content;
			}
		}

	/// <summary>Gets the optional contract of the value.</summary>
	public ContractExpression Contract {
		get {
			return contract;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public ValueNode( DocBlockContent content, bool isReturns, ContractExpression contract = null ) : base() {
		this.content = SymbolFinder<DocBlockContent>.SubstituteIn( content, this );
		this.isReturns = isReturns;
		this.contract = SymbolFinder<ContractExpression>.SubstituteIn( contract, this );
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new ValueNode( content, isReturns, contract );
		}

	/// <summary>Applies the checking rules to this instance and its descendants.</summary>
	public override void ApplyRules( ErrorCollector errors ) {
		base.ApplyRules( errors );

		errors.SelectPart( "Content", content );

		errors.SelectPart( "Contract", contract );
		}

	/// <summary>Renders this instance using the specified writer.</summary>
	public override void Emit( CodeWriter writer, ScopedSettings settings ) {
		writer.EnsureNewLine();
		writer.OpenElement( isReturns ? "returns" : "value" ).NewLine( 1 ).Indent( 1 );
		if ( contract != null ) {
			contract.Emit( writer, settings );
			writer.TextSpace( true );
			SymbolNode.GetWhitespaceItem( settings ).MarkPending();
			}

		content.Emit( writer, settings );
		writer.EnsureNewLine().Unindent( 1 ).Close();
		}

	/// <summary>Checks the content of this instance.</summary>
	protected override bool ResolveSelf() {
		return ExpressionHelper.Resolve( content, contract, null );
		}
	}
