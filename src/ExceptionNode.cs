/// <summary>Represents an <c>exception</c> entry of a documentation comment.</summary>
internal sealed partial class ExceptionNode : SymbolNode, ICrefNode {
	private readonly DocBlockContent	content;
	private readonly QualifiedName	cref;

	/// <summary>Gets the description of the exception.</summary>
	[Indexed]
	public DocBlockContent Content {
		get {
			return content;
			}
		}

	/// <summary>Gets the name of the exception type.</summary>
	public QualifiedName Cref {
		get {
			return cref;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public ExceptionNode( QualifiedName cref, DocBlockContent content ) : base() {
		this.cref = cref;
		this.content = SymbolFinder<DocBlockContent>.SubstituteIn( content, this );
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new ExceptionNode( cref, content );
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
