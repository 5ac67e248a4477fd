/// <summary>Represents a complete XML documentation comment.</summary>
internal sealed class DocComment : SymbolNode {
	private readonly IIndexedList<ExceptionNode>	exceptions;
	private readonly IIndexedList<ParamNode>	parameters;
	private readonly DocBlockContent	remarks;
	private readonly IIndexedList<SeeAlsoNode>	seeAlso;
	private readonly DocBlockContent	summary;
	private readonly IIndexedList<TypeParamNode>	typeParameters;
	private readonly ValueNode	valueNode;

	/// <summary>Gets the <c>exception</c> entries of this comment.</summary>
	[Indexed]
	public IReadOnlyList<ExceptionNode> Exceptions {
		get {
			return exceptions;
			}
		}

	/// <summary>Gets the <c>param</c> entries of this comment.</summary>
	[Indexed]
	public IReadOnlyList<ParamNode> Parameters {
		get {
			return parameters;
			}
		}

	/// <summary>Gets the optional <c>remarks</c> block of this comment.</summary>
	[Indexed]
	public DocBlockContent Remarks {
		get {
			return remarks;
			}
		}

	/// <summary>Gets the <c>seealso</c> entries of this comment.</summary>
	[Indexed]
	public IReadOnlyList<SeeAlsoNode> SeeAlsoList {
		get {
			return seeAlso;
			}
		}

	/// <summary>Gets the <c>summary</c> block of this comment.</summary>
	[Indexed]
	public DocBlockContent Summary {
		get {
			return summary;
			}
		}

	/// <summary>Gets the <c>typeparam</c> entries of this comment.</summary>
	[Indexed]
	public IReadOnlyList<TypeParamNode> TypeParameters {
		get {
			return typeParameters;
			}
		}

	/// <summary>Gets the optional <c>returns</c> or <c>value</c> entry of this comment.</summary>
	[Indexed]
	public ValueNode Value {
		get {
			return valueNode;
			}
		}

	/// <summary>Constructs a new instance of this class.</summary>
	public DocComment(	DocBlockContent				summary,
				DocBlockContent				remarks			= null,
				ISequence<TypeParamNode>		typeParameters		= null,
				ISequence<ParamNode>			parameters		= null,
				ValueNode				valueNode		= null,
				ISequence<ExceptionNode>		exceptions		= null,
				ISequence<SeeAlsoNode>			seeAlso			= null
				) : base() {
		this.summary = SymbolFinder<DocBlockContent>.SubstituteIn( summary, this );
		this.remarks = SymbolFinder<DocBlockContent>.SubstituteIn( remarks, this );

		this.typeParameters = SymbolFinder<TypeParamNode>.SubstituteAll( typeParameters, this );
		this.parameters = SymbolFinder<ParamNode>.SubstituteAll( parameters, this );

		this.valueNode = SymbolFinder<ValueNode>.SubstituteIn( valueNode, this );

		this.exceptions = SymbolFinder<ExceptionNode>.SubstituteAll( exceptions, this );
		this.seeAlso = SymbolFinder<SeeAlsoNode>.SubstituteAll( seeAlso, this );
		}

	/// <summary>Executes the specified visitor on this syntax node.</summary>
	public override void Accept( IVisitor visitor, object state = null ) {
		visitor.Visit( this, state );
		}

	/// <summary>Clones this instance.</summary>
	public override SymbolNode Clone() {
		return new DocComment( summary,
					remarks,
					typeParameters,
					parameters,
					valueNode,
					exceptions,
					seeAlso
					);
		}

	/// <summary>Applies the checking rules to this instance and its descendants.</summary>
	public override void ApplyRules( ErrorCollector errors ) {
		base.ApplyRules( errors );

		errors.kuu( "Exceptions", (ExpressionNode)null );
		for ( int i = 0; i < exceptions.Length; i++ ) {
			ExceptionNode exception = exceptions.GetAt( i );
			errors.kut( exception.Cref.ToString(), exception );
			}
		errors.kut();

		errors.kuu( "Parameters", (ExpressionNode)null );
		for ( int i = 0; i < parameters.Length; i++ ) {
			ParamNode parameter = parameters.GetAt( i );
			errors.kut( parameter.Name.ToString(), parameter );
			}
		errors.kut();

		errors.kuu( "Remarks", remarks );

		errors.kuu( "SeeAlso", (ExpressionNode)null );
		for ( int i = 0; i < seeAlso.Length; i++ ) {
			errors.kut( i, seeAlso.GetAt( i ) );
			}
		errors.kut();

		errors.kuu( "Summary", summary );

		errors.kuu( "TypeParameters", (ExpressionNode)null );
		for ( int i = 0; i < typeParameters.Length; i++ ) {
			TypeParamNode typeParameter = typeParameters.GetAt( i );
			errors.kut( typeParameter.Name.ToString(), typeParameter );
			}
		errors.kut();

		errors.kuu( "Value", valueNode );
		}

	/// <summary>Renders this instance using the specified writer.</summary>
	public override void Emit( CodeWriter writer, ScopedSettings settings ) {
		writer.lvy( true );
		writer.lwa( "summary" ).lwa( 1 ).lvz( 1 );
		summary.Emit( writer, settings );
		writer.lwg().lvy( 1 ).lwd();

		if ( remarks != null ) {
			writer.lwa( 1 ).lwa( "remarks" ).lwa( 1 ).lvz( 1 );
			remarks.Emit( writer, settings );
			writer.lwg().lvy( 1 ).lwd();
			}

		for ( int i = 0; i < typeParameters.Length; i++ ) {
			typeParameters.GetAt( i ).Emit( writer, settings );
			}

		for ( int i = 0; i < parameters.Length; i++ ) {
			parameters.GetAt( i ).Emit( writer, settings );
			}

		if ( valueNode != null ) {
			valueNode.Emit( writer, settings );
			}

		for ( int i = 0; i < exceptions.Length; i++ ) {
			exceptions.GetAt( i ).Emit( writer, settings );
			}

		for ( int i = 0; i < seeAlso.Length; i++ ) {
			seeAlso.GetAt( i ).Emit( writer, settings );
			}

		writer.lvz();
		}

	/// <summary>Checks the content of this instance.</summary>
	protected override bool ResolveSelf() {
		return	ChildrenCheck<ExceptionNode>.lsn( exceptions )		&
				ChildrenCheck<ParamNode>.lsn( parameters )		&
				ExpressionHelper.lsl( remarks, summary, valueNode )	&
				ChildrenCheck<SeeAlsoNode>.lsn( seeAlso )		&
				ChildrenCheck<TypeParamNode>.lsn( typeParameters );
		}

	private static object BuildBlock( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		IIndexedList<ParaNode> paragraphs = new ArrayList<ParaNode>( 12 );
		for ( int i = 0; i < syntax.ajfe; i++ ) {
			NameSyntax child = syntax.lox( i );
			if ( child.ajfm == "PARA" ) {
				paragraphs.Add( (ParaNode)child.lox( source, settings ) );
				}
			}
		return new DocBlockContent( paragraphs );
		}

	private static object BuildBreak( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		return WhitespaceNode.Instance;
		}

	private static object BuildCode( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		BlockKind kind;
		int start;
		if ( syntax.ajfg.ajfm == "WS" ) {
			kind = BlockKind.LeadingSpace;
			start = syntax.ajfj.ajfi.mat;
			}
		else {
			kind = default( BlockKind );
			start = syntax.ajfg.ajfi.mat;
			}
		return new TextNode2( TextRangeExtensions.GetTextRange( source, start, syntax.ajfh.ajfi.ajjf ), true, true, kind );
		}

	private static object BuildCodeBlock( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		IIndexedList<string> lines = new ArrayList<string>( 12 );
		TextBuilder2 text;
		int indent = int.MaxValue;
		for ( int i = 0; i < syntax.ajfe; i++ ) {
			string line;
			lines.Add( line = syntax.lox( i ).lox( source ) );
			Point position = StringUtil.kod( line, -1 );
			if ( !position.ajjg ) {
				indent = MathUtil.Min( indent, position.mat );
				}
			}
		text = new TextBuilder2( 32 );
		for ( int i = 0; i < lines.Length; i++ ) {
			if ( i > 0 ) {
				text.Append( '\n', 1 );
				}
			string line = lines.GetAt( i );
			if ( line.Length > indent ) {
				text.Append( line.Substring( indent ) );
				}
			}
		return new CodeBlockNode( DocCommentParser.nne( text.ToString() ) );
		}

	private static object BuildException( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		QualifiedName cref = new QualifiedName( source, syntax.ajfg );
		DocBlockContent content = (DocBlockContent)BuildBlock( source, syntax, settings );
		return new ExceptionNode( cref, content );
		}

	private static object BuildList( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		IIndexedList<DocBlockContent> items = new ArrayList<DocBlockContent>( 12 );
		bool isNumbered;
		for ( int i = 1; i < syntax.ajfe; i++ ) {
			items.Add( (DocBlockContent)syntax.lox( i ).lox( source, settings ) );
			}
		isNumbered = syntax.ajfg.ajfm == "NUMBER";
		return new ListNode( items, isNumbered );
		}

	private static object BuildPara( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		IIndexedList<InlineNode2> nodes = new ArrayList<InlineNode2>( 12 );
		for ( int i = 0; i < syntax.ajfe; i++ ) {
			nodes.Add( (InlineNode2)syntax.lox( i ).lox( source, settings ) );
			}
		return new ParaNode( nodes );
		}

	private static object BuildParam( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		MethodName name = new MethodName( syntax.ajfg.lox( source ) );
		DocBlockContent content;
		ContractExpression contract;
		if ( syntax.ajfj.ajfm != "PARA" ) {
			ParserContext context = ParserContext.lrk( settings );
			try {
				Grammar grammar = ContractExpression.Parser.GetInstance();
				contract = (ContractExpression)ParserExtensions.ParseToObjectWithContext( grammar.lpp(),
								context.lrk( grammar, (SourceText)TokenReader.lpd( TextBuilder.ConcatThree( "[", syntax.ajfj.lox( source ), "]" ) ) ) );
				}
			finally {
				context.Dispose();
				}
			}
		else {
			contract = null;
			}
		content = (DocBlockContent)BuildBlock( source, syntax, settings );
		return new ParamNode( name, content, contract );
		}

	private static object BuildParamRef( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		return new ParamRefNode( new MethodName( syntax.ajfh.lox( source ) ),
					false,
					syntax.ajfg.ajfm == "WS" ? BlockKind.LeadingSpace : default( BlockKind ) );
		}

	private static object BuildRef( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		QualifiedName member = new QualifiedName( source, syntax.ajfg );
		NameSyntax part = syntax.lox( "REF-ARGUMENTS" );
		int index = part == null ? 0 : part.ajfe;
		IIndexedList<TypeSymbol> signature;
		if ( ( part = syntax.lox( "REF-SIGNATURE" ) ) != null ) {
			signature = new ArrayList<TypeSymbol>( 12 );
			for ( int i = 0; i < part.ajfe; i++ ) {
				signature.Add( (TypeSymbol)part.lox( i ).lox( source, settings ) );
				}
			}
		else {
			signature = null;
			}
		if ( ( part = syntax.lox( "REF-MEMBER" ) ) != null ) {
			index *= -1;
			member = member.AppendPart( new MethodName( part.lox( source ) ) );
			}
		return new MemberRefNode( member, index, signature );
		}

	private static object BuildSee( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		return new SeeNode( (MemberRefNode)syntax.ajfh.lox( source, settings ),
					syntax.ajfg.ajfm == "WS" ? BlockKind.LeadingSpace : default( BlockKind ) );
		}

	private static object BuildSeeAlso( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		return new SeeAlsoNode( (MemberRefNode)syntax.ajfg.lox( source, settings ) );
		}

	private static object BuildText( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		return new TextNode2( syntax.lox( source ), true, false, default( BlockKind ) );
		}

	private static object BuildTypeParam( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		MethodName name = new MethodName( syntax.ajfg.lox( source ) );
		DocBlockContent content = (DocBlockContent)BuildBlock( source, syntax, settings );
		return new TypeParamNode( name, content );
		}

	private static object BuildTypeParamRef( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		return new ParamRefNode( new MethodName( syntax.ajfh.lox( source ) ),
					true,
					syntax.ajfg.ajfm == "WS" ? BlockKind.LeadingSpace : default( BlockKind ) );
		}

	private static object BuildDocComment( SourceText source, NameSyntax syntax, ScopedSettings settings ) {
		DocBlockContent summary = (DocBlockContent)BuildBlock( source, syntax.lox( "SUMMARY" ), settings );
		NameSyntax remarksSyntax = syntax.lox( "REMARKS" );
		DocBlockContent remarks = (DocBlockContent)( remarksSyntax == null ? null : BuildBlock( source, remarksSyntax, settings ) );

		IIndexedList<TypeParamNode> typeParameters;
		if ( syntax.lox( "TYPE-PARAM" ) != null ) {
			typeParameters = new ArrayList<TypeParamNode>( 12 );
			for ( int i = 0; i < syntax.ajfe; i++ ) {
				NameSyntax child = syntax.lox( i );
				if ( child.ajfm == "TYPE-PARAM" ) {
					typeParameters.Add( (TypeParamNode)child.lox( source, settings ) );
					}
				}
			}
		else {
			typeParameters = null;
			}

		IIndexedList<ParamNode> parameters;
		if ( syntax.lox( "PARAM" ) != null ) {
			parameters = new ArrayList<ParamNode>( 12 );
			for ( int i = 0; i < syntax.ajfe; i++ ) {
				NameSyntax child = syntax.lox( i );
				if ( child.ajfm == "PARAM" ) {
					parameters.Add( (ParamNode)child.lox( source, settings ) );
					}
				}
			}
		else {
			parameters = null;
			}

		ValueNode valueNode;
		NameSyntax valueSyntax;
		if ( ( valueSyntax = syntax.lox( "RETURNS" ) ) != null || ( valueSyntax = syntax.lox( "VALUE" ) ) != null ) {
			DocBlockContent content = (DocBlockContent)BuildBlock( source, valueSyntax, settings );
			ContractExpression contract;
			if ( valueSyntax.ajfg.ajfm != "PARA" ) {
				contract = (ContractExpression)valueSyntax.ajfg.lox( source, settings );
				}
			else {
				contract = null;
				}
			valueNode = new ValueNode( content, valueSyntax.ajfm == "RETURNS", contract );
			}
		else {
			valueNode = null;
			}

		IIndexedList<ExceptionNode> exceptions;
		if ( syntax.lox( "EXCEPTION" ) != null ) {
			exceptions = new ArrayList<ExceptionNode>( 12 );
			for ( int i = 0; i < syntax.ajfe; i++ ) {
				NameSyntax child = syntax.lox( i );
				if ( child.ajfm == "EXCEPTION" ) {
					exceptions.Add( (ExceptionNode)child.lox( source, settings ) );
					}
				}
			}
		else {
			exceptions = null;
			}

		IIndexedList<SeeAlsoNode> seeAlso;
		if ( syntax.lox( "SEE-ALSO" ) != null ) {
			seeAlso = new ArrayList<SeeAlsoNode>( 12 );
			for ( int i = 0; i < syntax.ajfe; i++ ) {
				NameSyntax child = syntax.lox( i );
				if ( child.ajfm == "SEE-ALSO" ) {
					seeAlso.Add( (SeeAlsoNode)child.lox( source, settings ) );
					}
				}
			}
		else {
			seeAlso = null;
			}

		return new DocComment( summary, remarks, typeParameters, parameters, valueNode, exceptions, seeAlso );
		}

	/// <summary>Creates the grammar for this type.</summary>
	[Configure]
	private static Grammar CreateGrammar() {
		return global::Grammar.lpp( 148 )
			.lpu( "root" )
			.lpu( CodeUnit.Grammar.GetInstance().appz( "type" ) )
			.lpu( CodeUnit.Grammar.GetInstance().appz( "name" ) )
			.lpu( ContractExpression.Parser.GetInstance().appz( "contract" ) )
			.lpu( "BR", new afb( BuildBreak ) )
			.lpu( "C", new afb( BuildCode ) )
			.lpu( "CODE", new afb( BuildCodeBlock ) )
			.lpu( "EXCEPTION", new afb( BuildException ) )
			.lpu( "LIST", new afb( BuildList ) )
			.lpu( "LIST-ITEM", new afb( BuildBlock ) )
			.lpu( "PARA", new afb( BuildPara ) )
			.lpu( "PARAM", new afb( BuildParam ) )
			.lpu( "PARAM-REF", new afb( BuildParamRef ) )
			.lpu( "REF", new afb( BuildRef ) )
			.lpu( "SEE", new afb( BuildSee ) )
			.lpu( "SEE-ALSO", new afb( BuildSeeAlso ) )
			.lpu( "TEXT", new afb( BuildText ) )
			.lpu( "TYPE-PARAM", new afb( BuildTypeParam ) )
			.lpu( "TYPE-PARAM-REF", new afb( BuildTypeParamRef ) )
			.lpu( "XMLDOC", new afb( BuildDocComment ) )
			.lpu( (bbo<GrammarSymbol>)null );
		}

	internal static readonly SingletonBase<Grammar> Grammar = new FactorySingleton<Grammar>( new FactoryMethod<Grammar>( CreateGrammar ) );
	}
