/// <summary>Represents a reference to a type or member in a <c>cref</c> attribute.</summary>
internal sealed partial class MemberRefNode : SymbolNode, IRootProvider, IBufferedSource, Describable, IConverter<TypeSymbol, TypeUsageFlags>, ICrefNode {
	private readonly int			index;
	private readonly bool			hasSignature;
	private readonly QualifiedName	member;

	[Expression]
	private SymbolNode parent;

	private readonly IIndexedList<TypeSymbol>	signature;

	/// <summary>Gets the argument count of the reference; negative when it names a member.</summary>
	[Indexed]
	public int Index {
		get {
			return index;
			}
		}

	/// <summary>Gets a value indicating whether the reference carries a signature.</summary>
	[Indexed]
	public bool HasSignature {
		get {
			return hasSignature;
			}
		}

	/// <summary>Gets the referenced name.</summary>
	public QualifiedName Member {
		get {
			return member;
			}
		}

	/// <summary>Gets the node that the reference resolves to.</summary>
	public SymbolNode Parent2 {
		get {
			return parent;
			}
		}

	/// <summary>Gets the signature of the reference.</summary>
	public IReadOnlyList<TypeSymbol> Signature {
		get {
			return signature;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public MemberRefNode( QualifiedName member, int index = 0, ISequence<TypeSymbol> signature = null ) : base() {
		this.index = index;
		this.member = member;
		this.signature = SymbolFinder<TypeSymbol>.SubstituteAll( signature, this );
		this.hasSignature = signature != null;
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new MemberRefNode( member, index, signature );
		}

	/// <summary>Returns the flags for the specified child type.</summary>
	public TypeUsageFlags GetFlags( TypeSymbol symbol ) {
		if ( signature.Contains( symbol ) ) {
			return TypeUsageFlags.InSignature;
			}
		return default( TypeUsageFlags );
		}

	/// <summary>Applies the checking rules to this instance and its descendants.</summary>
	public override void ApplyRules( ErrorCollector errors ) {
		base.ApplyRules( errors );

		if ( signature != null ) {
			errors.SelectPart( "Signature", null);
			for ( int i = 0; i < signature.Length; i++ ) {
				errors.SelectItem( i, signature.GetAt( i ) );
				}
			errors.Leave();
			}
		}
	}
