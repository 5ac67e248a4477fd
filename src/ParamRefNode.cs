/// <summary>Represents a <c>paramref</c> or <c>typeparamref</c> element.</summary>
internal sealed class ParamRefNode : InlineNode2, PrimitiveType, IRootProvider {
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
	public override void __nff8c0dca41cfb35f2bafe21d( IVisitor visitor, object state = null ) {
		visitor.__nfab1b845b43430d5b3727e2c( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new ParamRefNode( paramName, isTypeParam, flags );
		}
	}
