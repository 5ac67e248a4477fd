/// <summary>Represents a <c>param</c> entry of a documentation comment.</summary>
internal sealed partial class ParamNode : SymbolNode, PrimitiveType, IHeaderProvider, IMarkerSource {
	private readonly DocBlockContent	content;
	private readonly ContractExpression	contract;
	private readonly MethodName		name;

	/// <summary>Gets the description of the parameter.</summary>
	public DocBlockContent Content {
		get {
			return content;
			}
		}

	/// <summary>Gets the optional contract of the parameter.</summary>
	public ContractExpression Contract {
		get {
			return contract;
			}
		}

	/// <summary>Gets the name of the parameter.</summary>
	public MethodName Name {
		get {
			return name;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public ParamNode( MethodName name, DocBlockContent content, ContractExpression contract = null ) : base() {
		this.content = SymbolFinder<DocBlockContent>.SubstituteIn( content, this );
		this.name = name;
		this.contract = SymbolFinder<ContractExpression>.SubstituteIn( contract, this );
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new ParamNode( name, content, contract );
		}

	/// <summary>Applies the checking rules to this instance and its descendants.</summary>
	public override void ApplyRules( ErrorCollector errors ) {
		base.ApplyRules( errors );

		errors.SelectPart( "Content", content );

		errors.SelectPart( "Contract", contract );
		}

	/// <summary>Checks the content of this instance.</summary>
	protected override bool ResolveSelf() {
		return ExpressionHelper.Resolve( content, contract, null );
		}
	}
