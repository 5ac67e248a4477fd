/// <summary>Represents a <c>typeparam</c> entry of a documentation comment.</summary>
internal sealed partial class TypeParamNode : SymbolNode, PrimitiveType, IMarkerSource {
	private readonly DocBlockContent	content;
	private readonly MethodName		name;

	/// <summary>Gets the description of the type parameter.</summary>
	public DocBlockContent Content {
		get {
			return content;
			}
		}

	/// <summary>Gets the name of the type parameter.</summary>
	public MethodName Name {
		get {
			return name;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public TypeParamNode( MethodName name, DocBlockContent content ) : base() {
		this.content = SymbolFinder<DocBlockContent>.SubstituteIn( content, this );
		this.name = name;
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new TypeParamNode( name, content );
		}

	/// <summary>Applies the checking rules to this instance and its descendants.</summary>
	public override void ApplyRules( ErrorCollector errors ) {
		base.ApplyRules( errors );

		errors.SelectPart( "Content", content );
		}

	/// <summary>Checks the content of this instance.</summary>
	protected override bool ResolveSelf() {
		return ExpressionHelper.Resolve( content );
		}
	}
