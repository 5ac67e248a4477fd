/// <summary>Represents a <c>paramref</c> or <c>typeparamref</c> element.</summary>
internal sealed partial class ParamRefNode : InlineNode2, PrimitiveType, IRootProvider {
	private readonly MethodName	paramName;

	[Expression]
	private SymbolNode owner;

	private readonly bool isTypeParam;

	/// <summary>Gets the name of the referenced parameter.</summary>
	public MethodName ParamName {
		get {
			return paramName;
			}
		}

	/// <summary>Gets the node that declares the referenced parameter.</summary>
	public SymbolNode Owner {
		get {
			return owner;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public ParamRefNode( MethodName paramName, bool isTypeParam = false, BlockKind flags = default( BlockKind ) ) : base() {
		this.paramName = paramName;
		this.isTypeParam = isTypeParam;
		this.flags = flags;
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new ParamRefNode( paramName, isTypeParam, flags );
		}
	}
